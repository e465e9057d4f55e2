/*
 * Answers questions about SQL Server databases for callers that pass and receive XML strings. It
 * lists databases and their properties, reads backup, restore and log-mark history from msdb,
 * checks recovery model, file and full-text catalog creation times and status flags, and shrinks
 * databases. Each method that queries a server takes a CVSQLServer and works through its
 * SmoSQLServer object, or runs T-SQL on its ConnectionContext. Most methods report through a bool
 * return plus ref or out values and append failure text to the caller's errorString, inner
 * exception message first; details go to the EvEventLogger singleton. The class keeps no instance
 * state. IsDatabaseExists is reused by GetLastDatabaseRestoreTime and IsFileorFileGroupsExists,
 * and the static state-name fields drive ParseStateStringtoGetStates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ManagedLogging;
using System.Data;
using System.Data.SqlClient;
using XmlManagedMsg;
using SQLiDAMsg;
using System.IO;
using System.Text.RegularExpressions;
using Microsoft.SqlServer.Management.Smo;
using System.Reflection;
using CVManagedUtility;

namespace AlvoRia
{
    public class CVSMOBridgeServer
    {
        #region "Public Interfaces"

        #region "Init Logger"
        /// <summary>
        /// Passes the application name, instance and job id to the EvEventLogger singleton, which
        /// the other methods here write their debug lines to.
        /// </summary>
        public void InitLogger(string appName, string galaxyInstance, long jobId)
        {
            ManagedLogging.EvEventLogger.Instance.Initialize(appName, galaxyInstance, jobId);
        }
        #endregion

        #region "Log Message"
        /// <summary>
        /// Writes one line at the given debug level. If the logger throws, the exception is caught
        /// and its text is written again at level 1 under this method's own name, so a failed log
        /// call does not abort the caller's work.
        /// </summary>
        public static void LogMessage(int debugLevel, string methodName, string error)
        {
            try
            {
                ManagedLogging.EvEventLogger.Instance.DebugLvl(debugLevel, methodName, error);
            }
            catch (Exception e)
            {
                ManagedLogging.EvEventLogger.Instance.DebugLvl(1, ManagedLogging.EvEventLogger.Instance.GetMethodName(MethodInfo.GetCurrentMethod().ReflectedType.FullName, MethodInfo.GetCurrentMethod().Name), e.ToString());
            }
        }
        #endregion

        #region "Get databases"
        /// <summary>
        /// Builds a DatabaseList with one DatabaseInfo per database on the instance and encodes it
        /// into XMLDbList. A database whose properties cannot be read is logged and left out
        /// instead of failing the call, so the list can be shorter than the Databases count. A
        /// server that is not connected gives false with errorMessage untouched; any other
        /// exception sets errorMessage to the full exception text and returns false.
        /// </summary>
        public bool GetDatabases(CVSQLServer server, ref string XMLDbList, ref string errorMessage)
        {
            bool retVal = true; ;
            try
            {
                if (!server.IsConnected)
                {
                    return false;
                }
                // The count is read once and the collection is indexed by position, so databases
                // are visited in the collection's own order.
                int dbCount = server.SmoSQLServer.Databases.Count;
                DatabaseList dbList = new DatabaseList();
                dbList.dbList = new List<DatabaseInfo>();
                for (int iCurIndex = 0; iCurIndex < dbCount; iCurIndex++)
                {
                    // The database is fetched outside the inner try, so only failures while
                    // reading its properties are treated as skippable.
                    Database db = server.SmoSQLServer.Databases[iCurIndex];
                    try
                    {
                        DatabaseInfo dbInfo = new DatabaseInfo();
                        dbInfo.dbGUID = db.DatabaseGuid.ToString();
                        dbInfo.name = db.Name;
                        dbInfo.serverName = server.InstanceName;
                        dbInfo.creationTime = db.CreateDate.ToString();
                        // The creation date is kept twice: as culture-formatted text above and,
                        // here, converted through CVTimeUtility to a Unix time value.
                        dbInfo.creationUnixTime = CVManagedUtility.CVTimeUtility.ConvertLocalTimeToUnixTime(db.CreateDate);
                        dbInfo.dbId = db.ID;
                        dbInfo.dbGUID = db.DatabaseGuid.ToString();
                        // SMO reports Size as a double in megabytes; the cast drops the fraction,
                        // so 12.75 becomes 12.
                        dbInfo.size = (long)db.Size;
                        // Both the numeric recovery model and its enum member name are stored;
                        // Enum.GetName returns null for a value with no member.
                        dbInfo.recoveryModel = (int)db.RecoveryModel;
                        dbInfo.recoveryModelName = Enum.GetName(typeof(RecoveryModel), db.RecoveryModel);
                        // DatabaseStatus is a flags enum, so a combined value such as
                        // Normal|AutoClosed has no single member name and Enum.GetName yields
                        // null, while state keeps the full bit value.
                        dbInfo.stateName = Enum.GetName(typeof(DatabaseStatus), db.Status);
                        dbInfo.state = (int)db.Status;
                        // On MajorVersion 8 and below the snapshot property is not read at all and
                        // the flag is stored as false.
                        dbInfo.isSnapShot = (server.MajorVersion <= 8) ? false : db.IsDatabaseSnapshot;
                        dbList.dbList.Add(dbInfo);
                    }
                    catch (PropertyCannotBeRetrievedException ex)
                    {
                        // this is the case sometimes when we are querying the system database 
                        // and the database is NOT ACCESSIBLE 
                        // property of db.owner is invalid. skip this database for further work.
                        ManagedLogging.EvEventLogger.Instance.DebugLvl(2, ManagedLogging.EvEventLogger.Instance.GetMethodName(MethodInfo.GetCurrentMethod().ReflectedType.FullName, MethodInfo.GetCurrentMethod().Name), ex.ToString());
                    }
                }
                // Encoding happens only after the loop, so an exception anywhere earlier leaves
                // XMLDbList as the caller passed it.
                XMLDbList = XmlManagedMsg.XMLEncoder.encode(dbList);
            }
            catch (Exception e)
            {
                // Unlike most methods here, errorMessage is overwritten with the whole exception
                // text rather than appended to.
                errorMessage = e.ToString();
                ManagedLogging.EvEventLogger.Instance.DebugLvl(1, ManagedLogging.EvEventLogger.Instance.GetMethodName(MethodInfo.GetCurrentMethod().ReflectedType.FullName, MethodInfo.GetCurrentMethod().Name), "Server = {0}", server.InstanceName);
                ManagedLogging.EvEventLogger.Instance.DebugLvl(1, ManagedLogging.EvEventLogger.Instance.GetMethodName(MethodInfo.GetCurrentMethod().ReflectedType.FullName, MethodInfo.GetCurrentMethod().Name), errorMessage);
                retVal = false;
            }
            return retVal;
        }
        #endregion

        #region "Get database info"
        /// <summary>
        /// Fills the same fields as one entry of GetDatabases, but for a single named database, and
        /// encodes that DatabaseInfo on its own rather than inside a list. An unknown name makes
        /// the SMO indexer return null, the first property read throws, and the handler returns
        /// false with the exception text in errorMessage.
        /// </summary>
        public bool GetDatabaseInfo(CVSQLServer server, string databaseName, ref string dbInfoXML, ref string errorMessage)
        {
            bool retVal = true;
            try
            {
                if (!server.IsConnected)
                {
                    return false;
                }
                Database db = server.SmoSQLServer.Databases[databaseName];
                DatabaseInfo dbInfo = new DatabaseInfo();
                dbInfo.dbGUID = db.DatabaseGuid.ToString();
                dbInfo.name = db.Name;
                dbInfo.serverName = server.InstanceName;
                dbInfo.creationTime = db.CreateDate.ToString();
                dbInfo.creationUnixTime = CVManagedUtility.CVTimeUtility.ConvertLocalTimeToUnixTime(db.CreateDate);
                dbInfo.dbId = db.ID;
                dbInfo.dbGUID = db.DatabaseGuid.ToString();
                dbInfo.size = (long)db.Size;
                dbInfo.recoveryModel = (int)db.RecoveryModel;
                dbInfo.recoveryModelName = Enum.GetName(typeof(RecoveryModel), db.RecoveryModel);
                dbInfo.stateName = Enum.GetName(typeof(DatabaseStatus), db.Status);
                dbInfo.state = (int)db.Status;
                // Same version rule as in GetDatabases: at 8 and below the snapshot flag is false
                // without reading the property.
                dbInfo.isSnapShot = (server.MajorVersion <= 8) ? false : db.IsDatabaseSnapshot;
                dbInfoXML = XmlManagedMsg.XMLEncoder.encode(dbInfo);
            }
            catch (Exception e)
            {
                errorMessage = e.ToString();
                ManagedLogging.EvEventLogger.Instance.DebugLvl(1, ManagedLogging.EvEventLogger.Instance.GetMethodName(MethodInfo.GetCurrentMethod().ReflectedType.FullName, MethodInfo.GetCurrentMethod().Name), "Server = {0} database = {1}", server.InstanceName, databaseName);
                ManagedLogging.EvEventLogger.Instance.DebugLvl(1, ManagedLogging.EvEventLogger.Instance.GetMethodName(MethodInfo.GetCurrentMethod().ReflectedType.FullName, MethodInfo.GetCurrentMethod().Name), errorMessage);
                retVal = false;
            }
            return retVal;
        }
        #endregion

        #region "Get Backup info"
        /// <summary>
        /// Describes the newest matching backup recorded in msdb using two queries: the first lists
        /// the files of the newest backup set for the database, optional set name and backup type;
        /// the second reads that set's LSNs, dates, versions, type, name and size. The file list
        /// and the set details go into one SQLDBBackupMetadata encoded into
        /// sXmlSQLBackupSetInfoReq. The out string stays empty on every false return, including the
        /// early not-connected one.
        /// </summary>
        public bool GetBackupSetInfo(CVSQLServer server, string backupInfoRequest, out string sXmlSQLBackupSetInfoReq, ref string errorString)
        { // L0...
            SQLDBBackupInfo bkInfo = new SQLDBBackupInfo();
            SQLDBBackupMetadata bkMetaInfo = new SQLDBBackupMetadata();
            // An out parameter must be assigned before any return, and the empty string is what
            // callers get on every failure path.
            sXmlSQLBackupSetInfoReq = "";

            try
            {
                LogMessage(1, ManagedLogging.EvEventLogger.Instance.GetMethodName(MethodInfo.GetCurrentMethod().ReflectedType.FullName, MethodInfo.GetCurrentMethod().Name), "Entered GetBackupsetinfo");

                if (!server.IsConnected)
                {
                    return false;
                }

                LogMessage(1, ManagedLogging.EvEventLogger.Instance.GetMethodName(MethodInfo.GetCurrentMethod().ReflectedType.FullName, MethodInfo.GetCurrentMethod().Name), "Before serialize request " + backupInfoRequest);

                SQLDBBackupInfoRequest bkInfoReq = new SQLDBBackupInfoRequest();
                // Fills bkInfoReq from the request XML; its database_name, backupset_name and
                // backupType shape the first query.
                XmlManagedMsg.XMLDecoder.ReadXml(backupInfoRequest, bkInfoReq);

                LogMessage(1, ManagedLogging.EvEventLogger.Instance.GetMethodName(MethodInfo.GetCurrentMethod().ReflectedType.FullName, MethodInfo.GetCurrentMethod().Name), "After serialize request ");

                // The subquery picks MAX(backup_set_id) among sets for this database, so only the
                // newest matching set's files come back. The database name passes through
                // CVCommonUtility.GetEscapedDbName before it is placed in the N'' literal.
                string sQuery = "USE [MSDB] " 
                    + "SELECT logical_name, physical_name, file_number, file_type, file_size, backup_set_id, filegroup_name from backupfile " 
                    + "where backup_set_id = (Select MAX(backup_set_id) from backupset " 
                    + "where database_name = N'" + CVCommonUtility.GetEscapedDbName(bkInfoReq.database_name) +"'" ;
                // The set-name filter is added only for a non-null, non-empty name; single quotes
                // are doubled, so Week's set is written as Week''s set inside the literal.
                if (bkInfoReq.backupset_name != null && bkInfoReq.backupset_name.Length > 0)
                {
                    sQuery = sQuery + " and name = N'" + bkInfoReq.backupset_name.Replace("'", "''") + "'";
                }
                // backupType is an integer code cast to char, and this clause closes the subquery;
                // 68 gives 'D', 73 gives 'I' and 76 gives 'L', the msdb type codes for full,
                // differential and log backups.
                sQuery = sQuery + " and type = '" + (char)bkInfoReq.backupType + "')";

                // This clause lands after the subquery's closing parenthesis, so it filters the
                // outer backupfile rows to files present in the backup, and only when MajorVersion
                // is above 8.
                if (server.MajorVersion > 8)
                {
                    sQuery = sQuery + " and is_present = 1";
                }

                LogMessage(1, ManagedLogging.EvEventLogger.Instance.GetMethodName(MethodInfo.GetCurrentMethod().ReflectedType.FullName, MethodInfo.GetCurrentMethod().Name), string.Format("Before execute query {0}",sQuery));

                // The first table of the returned DataSet holds one row per file of the chosen
                // backup set.
                DataSet ds1 = server.SmoSQLServer.ConnectionContext.ExecuteWithResults(sQuery);

                LogMessage(1, ManagedLogging.EvEventLogger.Instance.GetMethodName(MethodInfo.GetCurrentMethod().ReflectedType.FullName, MethodInfo.GetCurrentMethod().Name), "After execute query");

                // No rows means no backup set matched, or none of its files passed the is_present
                // filter; the error names the database and false is returned.
                if (ds1.Tables[0].Rows.Count == 0)
                {
                    errorString = "Error retrieving [" + bkInfoReq.database_name + "] information.";
                    return false;
                }


                bkMetaInfo.fileInfo = new List<SQLFileBackupInfo>();

                //Fetch all the files, file groups in a particular backup.
                for (int i = 0; i < ds1.Tables[0].Rows.Count; i++)
                {
                    SQLFileBackupInfo cvBkupFileInfo = new SQLFileBackupInfo();

                    string fileGroupName = "";

                    // Columns are read by position in the order of the SELECT list: 0 logical
                    // name, 1 physical name, 2 file number, 3 file type, 4 file_size, 5
                    // backup_set_id, 6 filegroup_name.
                    cvBkupFileInfo.logicalFileName = ds1.Tables[0].Rows[i][0].ToString();
                    cvBkupFileInfo.physicalFileName = ds1.Tables[0].Rows[i][1].ToString();
                    cvBkupFileInfo.number = Convert.ToInt32(ds1.Tables[0].Rows[i][2].ToString());
                    string fileType = ds1.Tables[0].Rows[i][3].ToString();
                    // The file_size column is stored in the pageSize field as it comes, with no
                    // unit conversion.
                    cvBkupFileInfo.pageSize = Convert.ToInt64(ds1.Tables[0].Rows[i][4].ToString());
                    cvBkupFileInfo.backup_set_id = Convert.ToInt32(ds1.Tables[0].Rows[i][5].ToString());
                    // Every row carries the single id picked by the subquery, so overwriting
                    // bkInfo.backup_set_id on each row still leaves that id for the second query.
                    bkInfo.backup_set_id = cvBkupFileInfo.backup_set_id;
                    // The code point of the type character is stored, so 'D' becomes 68 and 'L'
                    // becomes 76.
                    cvBkupFileInfo.type = (int)fileType[0];
                    fileGroupName = ds1.Tables[0].Rows[i][6].ToString();

                    // Log file rows ('L') get the literal text NULL as filegroup name whatever the
                    // column held; other rows keep the column text, which DBNull turns into an
                    // empty string.
                    if (fileType[0] == 'L')
                    {
                        fileGroupName = "NULL";
                    }

                    cvBkupFileInfo.fileGroupName = fileGroupName;
                    bkMetaInfo.fileInfo.Add(cvBkupFileInfo);
                }

                //Now fetch the total backup information from the backup set
                sQuery = "USE [MSDB] "
                    +"SELECT first_lsn, last_lsn, checkpoint_lsn, database_backup_lsn, "
                    +"backup_start_date, backup_finish_date, software_major_version, software_minor_version, software_build_version, " 
                    +"database_name, database_creation_date, type, name, backup_size ";
                // is_copy_only is selected only above version 8, which is the only way column 14
                // exists for case 14 to read.
                if (server.MajorVersion > 8)
                {
                    sQuery = sQuery + ", is_copy_only ";
                }
                // The id is numeric and comes from the first query's result, so it is concatenated
                // without quotes.
                sQuery = sQuery + "from backupset where backup_set_id = " +bkInfo.backup_set_id;

                LogMessage(1, ManagedLogging.EvEventLogger.Instance.GetMethodName(MethodInfo.GetCurrentMethod().ReflectedType.FullName, MethodInfo.GetCurrentMethod().Name), string.Format("Before execute query {0}", sQuery));

                DataSet ds2 = server.SmoSQLServer.ConnectionContext.ExecuteWithResults(sQuery);

                LogMessage(1, ManagedLogging.EvEventLogger.Instance.GetMethodName(MethodInfo.GetCurrentMethod().ReflectedType.FullName, MethodInfo.GetCurrentMethod().Name), string.Format("After execute query {0}", sQuery));

                // The filter is a single backup_set_id, so one row is expected; if several came
                // back, later rows would overwrite the fields set from earlier ones.
                for (int i = 0; i < ds2.Tables[0].Rows.Count; i++)
                {
                    // Walking columns by index and switching on the index ties each field to its
                    // position in the SELECT, not to a column name.
                    for (int j = 0; j < ds2.Tables[0].Columns.Count; j++)
                    {
                        switch (j)
                        {
                            case 0:
                                bkInfo.first_lsn = ds2.Tables[0].Rows[i][j].ToString();
                                break;
                            case 1:
                                bkInfo.last_lsn = ds2.Tables[0].Rows[i][j].ToString();
                                break;
                            case 2:
                                bkInfo.checkpoint_lsn = ds2.Tables[0].Rows[i][j].ToString();
                                break;
                            case 3:
                                bkInfo.full_bkup_lsn = ds2.Tables[0].Rows[i][j].ToString();
                                break;
                            case 4:
                                // Dates go to text and are parsed back with Convert.ToDateTime
                                // under the current culture, then converted to Unix time and
                                // narrowed to int.
                                DateTime start_date = Convert.ToDateTime(ds2.Tables[0].Rows[i][j].ToString());
                                bkInfo.backup_start_Date = (int)CVTimeUtility.ConvertLocalTimeToUnixTime(start_date);
                                break;
                            case 5:
                                DateTime end_date = Convert.ToDateTime(ds2.Tables[0].Rows[i][j].ToString());
                                bkInfo.backup_finish_Date = (int)CVTimeUtility.ConvertLocalTimeToUnixTime(end_date);
                                break;
                            case 6:
                                // Server version.
                                bkInfo.majorVersion = Convert.ToInt32(ds2.Tables[0].Rows[i][j].ToString());
                                break;
                            case 7:
                                // Minor Server Version
                                bkInfo.minorVersion = Convert.ToInt32(ds2.Tables[0].Rows[i][j].ToString());
                                break;
                            case 8:
                                // Build Version.
                                bkInfo.buildVersion = Convert.ToInt32(ds2.Tables[0].Rows[i][j].ToString());
                                break;
                            case 9:
                                bkInfo.databaseName = ds2.Tables[0].Rows[i][j].ToString();
                                break;
                            case 10:
                                DateTime dbCreationDate = Convert.ToDateTime(ds2.Tables[0].Rows[i][j].ToString());
                                bkInfo.database_creation_date = (int)CVTimeUtility.ConvertLocalTimeToUnixTime(dbCreationDate);
                                break;
                            case 11:
                                bkInfo.type = ds2.Tables[0].Rows[i][j].ToString();
                                break;
                            case 12:
                                bkInfo.backupset_name = ds2.Tables[0].Rows[i][j].ToString();
                                break;
                            case 13:
                                bkInfo.backup_size = Convert.ToInt64(ds2.Tables[0].Rows[i][j].ToString());
                                break;
                            case 14:
                                // Repeats the version test used when building the SELECT, so
                                // column 14 is read only when it was requested.
                                if (server.MajorVersion > 8)
                                {
                                    string copyBackupSet = ds2.Tables[0].Rows[i][14].ToString();
                                    // The bit column's text is compared with "true" ignoring case:
                                    // True becomes 1, and False or anything else becomes 0.
                                    bkInfo.is_copy = ((string.Compare(copyBackupSet, "true", true)) == 0) ? 1 : 0;
                                }
                                break;
                        }
                    }
                }
                bkMetaInfo.dbInfo = bkInfo;
                sXmlSQLBackupSetInfoReq = XmlManagedMsg.XMLEncoder.encode(bkMetaInfo);
                return true;
            }
            catch (Microsoft.SqlServer.Management.Common.ConnectionException e)
            {
                // Connection failures append the inner message, if any, and then the outer message
                // to whatever text errorString already held.
                if (e.InnerException != null)
                {
                    errorString = errorString + e.InnerException.Message;
                }
                errorString = errorString + e.Message;
                // The raw request XML, not a parsed database name, fills the database placeholder
                // of this log line.
                ManagedLogging.EvEventLogger.Instance.DebugLvl(1, ManagedLogging.EvEventLogger.Instance.GetMethodName(MethodInfo.GetCurrentMethod().ReflectedType.FullName, MethodInfo.GetCurrentMethod().Name), "Server = {0} database = {1}", server.InstanceName, backupInfoRequest);
                ManagedLogging.EvEventLogger.Instance.DebugLvl(1, ManagedLogging.EvEventLogger.Instance.GetMethodName(MethodInfo.GetCurrentMethod().ReflectedType.FullName, MethodInfo.GetCurrentMethod().Name), errorString);
                return false;
            }
            catch (Exception e)
            {
                // Any other failure, including a malformed request or an unparsable number or
                // date, is appended the same way, and the full exception text is logged.
                if (e.InnerException != null)
                {
                    errorString = errorString + e.InnerException.Message;
                }
                errorString = errorString + e.Message;
                ManagedLogging.EvEventLogger.Instance.DebugLvl(1, ManagedLogging.EvEventLogger.Instance.GetMethodName(MethodInfo.GetCurrentMethod().ReflectedType.FullName, MethodInfo.GetCurrentMethod().Name), e.ToString());
                return false;
            }
        }// L0
        #endregion

        #region " Get Log Mark Info "
        /// <summary>
        /// Lists log marks from msdb.logmarkhistory for one database that are later than a start
        /// time and above an LSN, both taken from the request XML along with dbName. Each matching
        /// row becomes an SQLLogMarkInfo in the encoded response. The request is decoded before the
        /// connection test, so a bad request fails through the handler even when not connected; a
        /// missing connection returns false with errorString unchanged.
        /// </summary>
        public bool GetLogMarkInfo(CVSQLServer server, string logmarkRequest,
            ref string logMarkResponse, ref string errorString)
        {// L0..
            bool bReturn = true;
            try
            {
                SQLLogMarkRequest logmarkInfo = new SQLLogMarkRequest();
                XmlManagedMsg.XMLDecoder.ReadXml(logmarkRequest, logmarkInfo);

                if (!server.IsConnected)
                {
                    return false;
                }

                // fromTime arrives as Unix time and is turned back into a local DateTime for the
                // SQL literal.
                System.DateTime lt = CVTimeUtility.ConvertUnixTimeToLocalTime(logmarkInfo.fromTime);
                // A writable copy of the current culture's date format is made so its time
                // separator can be forced to a colon; the ':' in a custom format string prints the
                // culture's separator, so without this a culture using '.' would write 14.05.00.
                System.Globalization.DateTimeFormatInfo datetimeformat =
                    new System.Globalization.CultureInfo(System.Globalization.CultureInfo.CurrentCulture.Name).DateTimeFormat;
                datetimeformat.TimeSeparator = ":";

                // Produces text in the form yyyy-MM-dd HH:mm:ss with a 24-hour clock, independent
                // of the culture's date order.
                string strdate = lt.ToString("yyyy-MM-dd HH:mm:ss", datetimeformat);
                // set dateformat ymd is sent in its own batch before the select, so the server
                // reads the date literal as year, month, day.
                string sQuery = "USE [MSDB] " + "set dateformat ymd";
                server.SmoSQLServer.ConnectionContext.ExecuteNonQuery(sQuery);
                // Both conditions are strict, so a mark exactly at fromTime or at the given LSN is
                // excluded. The CASE turns a NULL description into the text NULL. The LSN is
                // parsed and re-printed with the invariant culture, so a value like 1234.5 keeps
                // its dot and gains no grouping separators; a non-numeric LSN throws
                // FormatException and ends in the handler.
                sQuery = "USE [MSDB] " + "select database_name, mark_name, lsn, "
                    + "(case when description IS NULL THEN 'NULL' "
                    + "ELSE description END), mark_time from logmarkhistory "
                    + "where database_name = N'" + CVCommonUtility.GetEscapedDbName(logmarkInfo.dbName) + "' "
                    + "and mark_time > '" + strdate + "' "
                    + "and lsn > " + Convert.ToDecimal(logmarkInfo.lsn, System.Globalization.CultureInfo.InvariantCulture).ToString(System.Globalization.CultureInfo.InvariantCulture);
                System.Data.DataSet ds2 = server.SmoSQLServer.ConnectionContext.ExecuteWithResults(sQuery);

                SQLLogMarkResponse sqlLogMarkResponse = new SQLLogMarkResponse();
                // Columns are positional: 0 database name, 1 mark name, 2 LSN, 3 description, 4
                // mark_time.
                for (int i = 0; i < ds2.Tables[0].Rows.Count; i++)
                {
                    SQLLogMarkInfo sqlLogMarkInfo = new SQLLogMarkInfo();
                    sqlLogMarkInfo.dbName = ds2.Tables[0].Rows[i][0].ToString();
                    sqlLogMarkInfo.name = ds2.Tables[0].Rows[i][1].ToString();
                    sqlLogMarkInfo.lsn = ds2.Tables[0].Rows[i][2].ToString();
                    sqlLogMarkInfo.description = ds2.Tables[0].Rows[i][3].ToString();
                    // mark_time makes a round trip through text and current-culture parsing before
                    // it becomes Unix time.
                    DateTime tt = Convert.ToDateTime(ds2.Tables[0].Rows[i][4].ToString());
                    sqlLogMarkInfo.time = CVTimeUtility.ConvertLocalTimeToUnixTime(tt);

                    // With no rows nothing is added, and the response is encoded as constructed.
                    sqlLogMarkResponse.logMarkInfoList.Add(sqlLogMarkInfo);
                }
                logMarkResponse = XmlManagedMsg.XMLEncoder.encode(sqlLogMarkResponse);
            }
            catch (Exception e)
            {
                // The result flag is cleared first; messages are appended to errorString, inner
                // first, and the full exception is logged.
                bReturn = false;
                if (e.InnerException != null)
                {
                    errorString = errorString + e.InnerException.Message;
                }
                errorString = errorString + e.Message;
                ManagedLogging.EvEventLogger.Instance.DebugLvl(1, ManagedLogging.EvEventLogger.Instance.GetMethodName(MethodInfo.GetCurrentMethod().ReflectedType.FullName, MethodInfo.GetCurrentMethod().Name), e.ToString());
            }
            return bReturn;
        } // L0
        #endregion

        #region " Is log backup performed outside Galaxy "
        /// <summary>
        /// Reports through output whether msdb holds a log backup of the database with a set id
        /// greater than the one in the request, taking the latest by finish date. No such row gives
        /// output false. Because the query already requires an id greater than the request's, a
        /// returned row always differs from it and output becomes true. No connection test is made
        /// here; connection and execution failures land in the handlers.
        /// </summary>
        public bool IsLogBackupPerformedOutsideGalaxy(CVSQLServer server, string xmlRequest, ref bool output, ref string errorString)
        {// L0..
            bool bReturn = true;
            try
            {
                BackupTypeRequest request = new BackupTypeRequest();
                // BackupTypeRequest supplies databaseName and backup_set_id for the query.
                XMLDecoder.ReadXml(xmlRequest, request);

                String sQuery = "USE [MSDB] " + "select TOP 1 backup_set_id from backupset "
                    + "where database_name = N'" + CVCommonUtility.GetEscapedDbName(request.databaseName) + "' " + "and backup_set_id > " + request.backup_set_id + " "
                    + "and type = 'L' order by backup_finish_date DESC";

                DataSet ds = server.SmoSQLServer.ConnectionContext.ExecuteWithResults(sQuery);
                if (ds.Tables[0].Rows.Count == 0)
                {
                    output = false;
                    return bReturn;
                }
                // The id text is parsed as unsigned and cast to long to compare with the request's
                // id.
                if ((long)Convert.ToUInt64(ds.Tables[0].Rows[0][0].ToString()) != request.backup_set_id)
                {
                    output = true;
                }
                else
                {
                    output = false;
                }
            }
            catch (Microsoft.SqlServer.Management.Common.ConnectionFailureException e)
            {
                // All three handlers append the inner and outer messages, log the full exception
                // and return false; they differ only in the exception type they match.
                if (e.InnerException != null)
                {
                    errorString = errorString + e.InnerException.Message;
                }
                errorString = errorString + e.Message;
                ManagedLogging.EvEventLogger.Instance.DebugLvl(1, ManagedLogging.EvEventLogger.Instance.GetMethodName(MethodInfo.GetCurrentMethod().ReflectedType.FullName, MethodInfo.GetCurrentMethod().Name), e.ToString());
                bReturn = false;
            }
            catch (Microsoft.SqlServer.Management.Common.ExecutionFailureException e)
            {
                if (e.InnerException != null)
                {
                    errorString = errorString + e.InnerException.Message;
                }
                errorString = errorString + e.Message;
                ManagedLogging.EvEventLogger.Instance.DebugLvl(1, ManagedLogging.EvEventLogger.Instance.GetMethodName(MethodInfo.GetCurrentMethod().ReflectedType.FullName, MethodInfo.GetCurrentMethod().Name), e.ToString());
                bReturn = false;
            }
            catch (Exception e)
            {
                if (e.InnerException != null)
                {
                    errorString = errorString + e.InnerException.Message;
                }
                errorString = errorString + e.Message;
                ManagedLogging.EvEventLogger.Instance.DebugLvl(1, ManagedLogging.EvEventLogger.Instance.GetMethodName(MethodInfo.GetCurrentMethod().ReflectedType.FullName, MethodInfo.GetCurrentMethod().Name), e.ToString());
                bReturn = false;
            }
            return bReturn;
        }// L0
        #endregion

        #region " Is any backup performed outside Galaxy "
        /// <summary>
        /// Like the log-only check, but for backups of any type and skipping sets with the fixed
        /// name filtered below. Besides output it returns the found set's type code and id through
        /// backupType and backup_set_id; with no row found, both are left as passed and output is
        /// false. The execution-failure and general handlers append the message without logging it.
        /// </summary>
        public bool IsAnyBackupPerformedOutsideGalaxy(CVSQLServer server, string xmlRequest,
            ref bool output, ref int backupType, ref Int64 backup_set_id, ref string errorString)
        {// L0..
            bool bReturn = true;
            try
            {
                BackupTypeRequest request = new BackupTypeRequest();
                XMLDecoder.ReadXml(xmlRequest, request);

                // Backup sets carrying the name 'PelveVel Galaxy Backup' are left out, so only
                // sets written under other names are reported.
                String sQuery = "USE [MSDB] " +
                    "select TOP 1 backup_set_id, type from backupset where database_name = N'"
                    + CVCommonUtility.GetEscapedDbName(request.databaseName) + "' "
                    + "and backup_set_id > " + request.backup_set_id + "and name <> 'PelveVel Galaxy Backup' "
                    + "order by backup_finish_date DESC";

                DataSet ds = server.SmoSQLServer.ConnectionContext.ExecuteWithResults(sQuery);
                // No later set under another name means nothing else was written after the known
                // id.
                if (ds.Tables[0].Rows.Count == 0)
                {
                    output = false;
                    return bReturn;
                }
                if ((long)Convert.ToUInt64(ds.Tables[0].Rows[0][0].ToString()) != request.backup_set_id)
                {
                    output = true;
                }
                else
                {
                    output = false;
                }
                // The first character of the type column is stored as its code point: 'D' gives
                // 68, 'I' gives 73, 'L' gives 76.
                backupType = (int)ds.Tables[0].Rows[0][1].ToString()[0];
                // The id is parsed as unsigned and cast to Int64 for the ref parameter.
                backup_set_id = (Int64)Convert.ToUInt64(ds.Tables[0].Rows[0][0].ToString());
            }
            catch (Microsoft.SqlServer.Management.Common.ConnectionFailureException e)
            {
                if (e.InnerException != null)
                {
                    errorString = errorString + e.InnerException.Message;
                }
                errorString = errorString + e.Message;
                ManagedLogging.EvEventLogger.Instance.DebugLvl(1, ManagedLogging.EvEventLogger.Instance.GetMethodName(MethodInfo.GetCurrentMethod().ReflectedType.FullName, MethodInfo.GetCurrentMethod().Name), e.ToString());
                bReturn = false;
            }
            catch (Microsoft.SqlServer.Management.Common.ExecutionFailureException e)
            {
                // Execution failures are only appended to errorString here; nothing is logged for
                // them.
                if (e.InnerException != null)
                {
                    errorString = errorString + e.InnerException.Message;
                }
                errorString = errorString + e.Message;
                bReturn = false;
            }
            catch (Exception e)
            {
                if (e.InnerException != null)
                {
                    errorString = errorString + e.InnerException.Message;
                }
                errorString = errorString + e.Message;
                bReturn = false;
            }
            return bReturn;
        }// L0
        #endregion

        #region " Is previous backup type done using Galaxy "
        /// <summary>
        /// Decides whether the newest backup of the requested type, and above version 8 of the
        /// requested copy-only setting, was written under the fixed backup-set name or is the very
        /// set the caller already knows. output is true when either holds. Newest here means
        /// highest backup_set_id, not latest finish date. With no matching row, Rows[0] throws and
        /// the general handler returns false.
        /// </summary>
        public bool IsPreviousBackupTypedoneusingGalaxy(CVSQLServer server, string xmlRequest,
            ref bool output, ref string errorString)
        {// L0..
            bool bReturn = true;
            try
            {
                BackupTypeRequest request = new BackupTypeRequest();
                XMLDecoder.ReadXml(xmlRequest, request);

                // msdb..backupset is named in full, so no USE statement is needed in this query.
                String sQuery = "select  top 1  backup_set_id , name from msdb..backupset " +
                        " where database_name = N'" + CVCommonUtility.GetEscapedDbName(request.databaseName) + "'" +
                         " and type = '" + (char)request.backupType + "'";
                if (server.MajorVersion > 8)
                {
                    // options is converted with Convert.ToInt32 and written in invariant form, so
                    // 1 selects copy-only sets and 0 ordinary ones.
                    sQuery = sQuery + " and is_copy_only = " + Convert.ToInt32(request.options, System.Globalization.CultureInfo.InvariantCulture).ToString(System.Globalization.CultureInfo.InvariantCulture);
                }
                sQuery = sQuery + " order by backup_set_id DESC";
                DataSet ds = server.SmoSQLServer.ConnectionContext.ExecuteWithResults(sQuery);
                // The name is compared with the fixed set name ignoring case; the id test catches
                // the case where the newest set is the one already recorded in the request.
                if ((0 == (string.Compare(ds.Tables[0].Rows[0][1].ToString(), "PelveVel Galaxy Backup", true))) ||
                    ((long)Convert.ToUInt64(ds.Tables[0].Rows[0][0].ToString()) == request.backup_set_id))
                {
                    output = true;
                }
                else
                {
                    output = false;
                }
            }
            catch (Microsoft.SqlServer.Management.Common.ConnectionFailureException e)
            {
                // Connection failures are appended to errorString without being logged, unlike the
                // other two handlers here.
                if (e.InnerException != null)
                {
                    errorString = errorString + e.InnerException.Message;
                }
                errorString = errorString + e.Message;
                bReturn = false;
            }
            catch (Microsoft.SqlServer.Management.Common.ExecutionFailureException e)
            {
                if (e.InnerException != null)
                {
                    errorString = errorString + e.InnerException.Message;
                }
                errorString = errorString + e.Message;
                ManagedLogging.EvEventLogger.Instance.DebugLvl(1, ManagedLogging.EvEventLogger.Instance.GetMethodName(MethodInfo.GetCurrentMethod().ReflectedType.FullName, MethodInfo.GetCurrentMethod().Name), e.ToString());
                bReturn = false;
            }
            catch (Exception e)
            {
                if (e.InnerException != null)
                {
                    errorString = errorString + e.InnerException.Message;
                }
                errorString = errorString + e.Message;
                ManagedLogging.EvEventLogger.Instance.DebugLvl(1, ManagedLogging.EvEventLogger.Instance.GetMethodName(MethodInfo.GetCurrentMethod().ReflectedType.FullName, MethodInfo.GetCurrentMethod().Name), e.ToString());
                bReturn = false;
            }
            return bReturn;
        }// L0
        #endregion

        #region " Is Database Recovery type Simple "
        /// <summary>
        /// output is true only for the Simple recovery model; Full and BulkLogged give false. An
        /// unknown database name makes the indexer return null, the property access throws, and the
        /// general handler returns false with output unchanged.
        /// </summary>
        public bool IsRecoveryModelSimple(CVSQLServer server, string sDatabaseName, ref bool output, ref string errorString)
        {// L0..
            bool bReturn = true;
            try
            {
                output = (server.SmoSQLServer.Databases[sDatabaseName].DatabaseOptions.RecoveryModel == RecoveryModel.Simple) ? true : false;
            }
            catch (Microsoft.SqlServer.Management.Common.ConnectionFailureException e)
            {
                if (e.InnerException != null)
                {
                    errorString = errorString + e.InnerException.Message;
                }
                errorString = errorString + e.Message;
                ManagedLogging.EvEventLogger.Instance.DebugLvl(1, ManagedLogging.EvEventLogger.Instance.GetMethodName(MethodInfo.GetCurrentMethod().ReflectedType.FullName, MethodInfo.GetCurrentMethod().Name), e.ToString());
                bReturn = false;
            }
            catch (Microsoft.SqlServer.Management.Common.ExecutionFailureException e)
            {
                if (e.InnerException != null)
                {
                    errorString = errorString + e.InnerException.Message;
                }
                errorString = errorString + e.Message;
                ManagedLogging.EvEventLogger.Instance.DebugLvl(1, ManagedLogging.EvEventLogger.Instance.GetMethodName(MethodInfo.GetCurrentMethod().ReflectedType.FullName, MethodInfo.GetCurrentMethod().Name), e.ToString());
                bReturn = false;
            }
            catch (Exception e)
            {
                if (e.InnerException != null)
                {
                    errorString = errorString + e.InnerException.Message;
                }
                errorString = errorString + e.Message;
                ManagedLogging.EvEventLogger.Instance.DebugLvl(1, ManagedLogging.EvEventLogger.Instance.GetMethodName(MethodInfo.GetCurrentMethod().ReflectedType.FullName, MethodInfo.GetCurrentMethod().Name), e.ToString());
                bReturn = false;
            }
            return bReturn;
        }
        #endregion

        #region " Is Database newer than last backup "
        /// <summary>
        /// output is true when the database's CreateDate, converted to Unix time, is strictly later
        /// than ulLastDatabaseBackupTime: creation 1000 against a last backup of 999 gives true,
        /// and equal values give false. An empty Databases collection is reported as a failure, and
        /// an unknown name fails through the null lookup into the general handler.
        /// </summary>
        public bool IsDatabaseNewThanLastBackup(CVSQLServer server, string sDatabaseName, ulong ulLastDatabaseBackupTime,
            ref bool output, ref string errorString)
        {// L0..
            bool bReturn = true;
            try
            {
                if (server.SmoSQLServer.Databases.Count == 0)
                {
                    errorString = "Could not get list of databases.";
                    return false;
                }
                output = (CVTimeUtility.ConvertLocalTimeToUnixTime(server.SmoSQLServer.Databases[sDatabaseName].CreateDate)
                        > ulLastDatabaseBackupTime);
            }
            catch (SmoException e)
            {
                if (e.InnerException != null)
                {
                    errorString = errorString + e.InnerException.Message;
                }
                errorString = errorString + e.Message;
                ManagedLogging.EvEventLogger.Instance.DebugLvl(1, ManagedLogging.EvEventLogger.Instance.GetMethodName(MethodInfo.GetCurrentMethod().ReflectedType.FullName, MethodInfo.GetCurrentMethod().Name), e.ToString());
                bReturn = false;
            }
            catch (Exception e)
            {
                if (e.InnerException != null)
                {
                    errorString = errorString + e.InnerException.Message;
                }
                errorString = errorString + e.Message;
                ManagedLogging.EvEventLogger.Instance.DebugLvl(1, ManagedLogging.EvEventLogger.Instance.GetMethodName(MethodInfo.GetCurrentMethod().ReflectedType.FullName, MethodInfo.GetCurrentMethod().Name), e.ToString());
                bReturn = false;
            }
            return bReturn;
        }
        #endregion

        #region " Get last database restore time "
        /// <summary>
        /// Gives, through restoreTime, the backup_finish_date of the backup set used by the latest
        /// restore into the database, as Unix time. It returns true with restoreTime 0 when the
        /// database does not exist, when restorehistory has no entry for it, and when that backup
        /// set row is missing; the last two also set errorString. Exceptions other than the three
        /// handled types reach the caller.
        /// </summary>
        public bool GetLastDatabaseRestoreTime(CVSQLServer server, string xmlRequest,
            out ulong restoreTime, ref string errorString)
        {// L0.
            bool bReturn = true;
            try
            {
                // Assigned first so that every return path, including the early ones, leaves
                // restoreTime at 0 unless a time is found.
                restoreTime = (ulong)0;
                BackupTypeRequest request = new BackupTypeRequest();
                XMLDecoder.ReadXml(xmlRequest, request);

                // The escaped name is used both for the existence check and inside both queries.
                String databaseName = CVCommonUtility.GetEscapedDbName(request.databaseName);
                bool databaseValue = true;
                // Check if database exists,
                if (!IsDatabaseExists(server, databaseName, ref databaseValue, ref errorString))
                {
                    // A failed existence check has already appended its message, so this only
                    // passes the failure on.
                    return false;
                }
                String sQuery;
                DataSet ds;
                // When the database is absent no query runs and the method returns true with
                // restoreTime still 0.
                if (databaseValue)
                {
                    sQuery = "";
                    sQuery = "use msdb\n";
                    // Ordering by restore_date descending makes row 0 the latest restore into this
                    // database.
                    sQuery = sQuery + "select backup_set_id from restorehistory where destination_database_name = N'" + databaseName + "' order by restore_date DESC";
                    ds = server.SmoSQLServer.ConnectionContext.ExecuteWithResults(sQuery);
                    //the database is not restored on the following server. 
                    if (ds.Tables[0].Rows.Count == 0)
                    {
                        errorString = "Database [" + databaseName + "] not restored on the server.";
                        // A database never restored here is not a failure: true is returned with
                        // an explanatory message and restoreTime 0.
                        return true;
                    }
                    // restorehistory.backup_set_id points at the backupset row of the backup that
                    // was restored, so its finish date, not the restore date, becomes the result.
                    ulong restoreId = Convert.ToUInt64(ds.Tables[0].Rows[0][0].ToString());
                    //retrieve the time of the backup of the database.
                    sQuery = "use msdb \n";
                    sQuery = sQuery + "select backup_finish_date from backupset where backup_set_id = " + restoreId;
                    ds = server.SmoSQLServer.ConnectionContext.ExecuteWithResults(sQuery);
                    if (ds.Tables[0].Rows.Count == 0)
                    {
                        errorString = "Unable to get backup finish date time of database [" + databaseName + "].";
                        return true;
                    }
                    // The finish date makes a round trip through text and current-culture parsing
                    // before conversion to Unix time.
                    DateTime backupTime = Convert.ToDateTime(ds.Tables[0].Rows[0][0].ToString());
                    restoreTime = CVManagedUtility.CVTimeUtility.ConvertLocalTimeToUnixTime(backupTime);
                }
            }
            catch (Microsoft.SqlServer.Management.Common.ConnectionFailureException e)
            {
                if (e.InnerException != null)
                {
                    errorString = errorString + e.InnerException.Message;
                }
                errorString = errorString + e.Message;
                restoreTime = (ulong)0;
                ManagedLogging.EvEventLogger.Instance.DebugLvl(1, ManagedLogging.EvEventLogger.Instance.GetMethodName(MethodInfo.GetCurrentMethod().ReflectedType.FullName, MethodInfo.GetCurrentMethod().Name), e.ToString());
                bReturn = false;
            }
            catch (Microsoft.SqlServer.Management.Common.ExecutionFailureException e)
            {
                if (e.InnerException != null)
                {
                    errorString = errorString + e.InnerException.Message;
                }
                errorString = errorString + e.Message;
                restoreTime = (ulong)0;
                ManagedLogging.EvEventLogger.Instance.DebugLvl(1, ManagedLogging.EvEventLogger.Instance.GetMethodName(MethodInfo.GetCurrentMethod().ReflectedType.FullName, MethodInfo.GetCurrentMethod().Name), e.ToString());
                bReturn = false;
            }
            catch (SmoException e)
            {
                if (e.InnerException != null)
                {
                    errorString = errorString + e.InnerException.Message;
                }
                errorString = errorString + e.Message;
                restoreTime = (ulong)0;
                ManagedLogging.EvEventLogger.Instance.DebugLvl(1, ManagedLogging.EvEventLogger.Instance.GetMethodName(MethodInfo.GetCurrentMethod().ReflectedType.FullName, MethodInfo.GetCurrentMethod().Name), e.ToString());
                return false;
            }
            return bReturn;
        }
        #endregion

        #region " Is file or file group added "
        /// <summary>
        /// Sets output true when any file of any filegroup has a creation time on disk later than
        /// nlLastDatabaseBackupTime. The paths come from SQL Server's file metadata and are checked
        /// with System.IO by this process. It returns false with output false when the database has
        /// no filegroups, a filegroup has no files, or a file path does not exist; when every file
        /// is older, output keeps the caller's value and the method returns true.
        /// </summary>
        public bool IsFileOrFileGroupAdded(CVSQLServer server, string sDatabaseName, ulong nlLastDatabaseBackupTime,
            ref bool output, ref string errorString)
        { // L0..
            bool bReturn = true;
            try
            {
                Database db = null;
                if (server.SmoSQLServer.Databases.Count == 0)
                {
                    errorString = "Could not get list of databases.";
                    return false;
                }
                // An unknown name gives null here, and the FileGroups access below throws into the
                // general handler.
                db = server.SmoSQLServer.Databases[sDatabaseName];

                int fileGroupCount = db.FileGroups.Count;
                if (fileGroupCount == 0)
                {
                    output = false;
                    return false;
                }
                for (int i = 0; i < fileGroupCount; i++)
                {
                    int fileCount = db.FileGroups[i].Files.Count;
                    if (fileCount == 0)
                    {
                        output = false;
                        return false;
                    }
                    for (int j = 0; j < fileCount; j++)
                    {
                        string physicalName = db.FileGroups[i].Files[j].FileName;
                        // Surrounding whitespace is removed before the path is tested and opened.
                        physicalName = physicalName.Trim();

                        if (System.IO.File.Exists(physicalName))
                        {
                            FileSystemInfo tempFile = new System.IO.FileInfo(physicalName);

                            // The loop keeps going after a match, so a later missing file still
                            // turns the result into output false and a false return.
                            if ((CVManagedUtility.CVTimeUtility.ConvertLocalTimeToUnixTime(tempFile.CreationTime)
                                > nlLastDatabaseBackupTime))
                            {
                                output = true;
                            }
                        }
                        else
                        {
                            errorString = "File [" + physicalName + "] not found.";
                            output = false;
                            return false;
                        }
                    }
                }
            }
            catch (SmoException e)
            {
                if (e.InnerException != null)
                {
                    errorString = errorString + e.InnerException.Message;
                }
                errorString = errorString + e.Message;
                ManagedLogging.EvEventLogger.Instance.DebugLvl(1, ManagedLogging.EvEventLogger.Instance.GetMethodName(MethodInfo.GetCurrentMethod().ReflectedType.FullName, MethodInfo.GetCurrentMethod().Name), e.ToString());
                bReturn = false;
            }
            catch (Exception e)
            {
                if (e.InnerException != null)
                {
                    errorString = errorString + e.InnerException.Message;
                }
                errorString = errorString + e.Message;
                ManagedLogging.EvEventLogger.Instance.DebugLvl(1, ManagedLogging.EvEventLogger.Instance.GetMethodName(MethodInfo.GetCurrentMethod().ReflectedType.FullName, MethodInfo.GetCurrentMethod().Name), e.ToString());
                bReturn = false;
            }
            return bReturn;
        } // L0
        #endregion

        #region " Is full text catalog added "
        /// <summary>
        /// Sets output true when any full-text catalog's root path was created after
        /// nlLastDatabaseBackupTime, stopping at the first such catalog. A database with no
        /// catalogs yields output true and returns true. When catalogs exist and none is newer,
        /// output ends false from the last comparison.
        /// </summary>
        public bool IsFullTextCatalogAdded(CVSQLServer server, string databaseName,
            ulong nlLastDatabaseBackupTime, ref bool output, ref string errorString)
        { //L0..
            bool bReturn = true;
            try
            {
                Database db = null;
                if (server.SmoSQLServer.Databases.Count == 0)
                {
                    errorString = "Could not get list of databases.";
                    return false;
                }
                db = server.SmoSQLServer.Databases[databaseName];

                int fileCount = db.FullTextCatalogs.Count;
                if (fileCount == 0)
                {
                    output = true;
                    return true;
                }
                for (int j = 0; j < fileCount; j++)
                {
                    string physicalName = db.FullTextCatalogs[j].RootPath;
                    physicalName = physicalName.Trim();

                    // No existence check is made here; whatever File.GetCreationTime returns for
                    // the path is compared as is.
                    DateTime fileCreationTime = System.IO.File.GetCreationTime(physicalName);
                    output = (CVManagedUtility.CVTimeUtility.ConvertLocalTimeToUnixTime(fileCreationTime) > nlLastDatabaseBackupTime);
                    if (output)
                    {
                        break;
                    }
                }
            }
            catch (SmoException e)
            {
                if (e.InnerException != null)
                {
                    errorString = errorString + e.InnerException.Message;
                }
                errorString = errorString + e.Message;
                ManagedLogging.EvEventLogger.Instance.DebugLvl(1, ManagedLogging.EvEventLogger.Instance.GetMethodName(MethodInfo.GetCurrentMethod().ReflectedType.FullName, MethodInfo.GetCurrentMethod().Name), e.ToString());
                bReturn = false;
            }
            catch (Exception e)
            {
                if (e.InnerException != null)
                {
                    errorString = errorString + e.InnerException.Message;
                }
                errorString = errorString + e.Message;
                ManagedLogging.EvEventLogger.Instance.DebugLvl(1, ManagedLogging.EvEventLogger.Instance.GetMethodName(MethodInfo.GetCurrentMethod().ReflectedType.FullName, MethodInfo.GetCurrentMethod().Name), e.ToString());
                bReturn = false;
            }
            return bReturn;
        } // L0..
        #endregion

        #region " Is file or file group exists "
        /// <summary>
        /// Checks that a filegroup, and optionally a file in it, exist in the named database. A
        /// missing database or filegroup sets output false and returns false; a missing file sets
        /// output false but returns true. An empty fileName skips the file lookup, so output
        /// becomes true as soon as the group is found.
        /// </summary>
        public bool IsFileorFileGroupsExists(CVSQLServer server, string databaseName,
            string groupName, string fileName, ref bool output, ref string errorString)
        { // L0..
            bool bReturn = true;
            try
            {
                bool result = true;
                if (!IsDatabaseExists(server, databaseName, ref result, ref errorString))
                {
                    return false;
                }

                if (result)
                {
                    // SMO collection indexers return null for an unknown name, which these null
                    // checks rely on.
                    if (null == server.SmoSQLServer.Databases[databaseName].FileGroups[groupName])
                    {
                        errorString = "File Group Name [" + groupName + "] doesn't exists.";
                        output = false;
                        return false;
                    }
                    // fileName must not be null: its Length is read before the lookup, and a null
                    // throws into the handler.
                    if (fileName.Length > 0
                        && null == server.SmoSQLServer.Databases[databaseName].FileGroups[groupName].Files[fileName])
                    {
                        errorString = "File [" + fileName + "] doesn't exists.";
                        output = false;
                    }
                    else
                    {
                        output = true;
                    }
                }
                else
                {
                    errorString = "Database [" + databaseName + "] doesn't exists.";
                    output = false;
                    return false;
                }
            }
            catch (Exception e)
            {
                if (e.InnerException != null)
                {
                    errorString = errorString + e.InnerException.Message;
                }
                errorString = errorString + e.Message;
                ManagedLogging.EvEventLogger.Instance.DebugLvl(1, ManagedLogging.EvEventLogger.Instance.GetMethodName(MethodInfo.GetCurrentMethod().ReflectedType.FullName, MethodInfo.GetCurrentMethod().Name), e.ToString());
                bReturn = false;
            }
            return bReturn;
        } // L0..
        #endregion

        #region " Is Database exists "
        /// <summary>
        /// output is true when the SMO Databases collection has an entry with this name. A lookup
        /// error is reported through the return value and errorString and leaves output unchanged,
        /// so callers test the return before reading output.
        /// </summary>
        public bool IsDatabaseExists(CVSQLServer server, string databaseName, ref bool output, ref string errorString)
        { // L0..
            bool bReturn = true;
            try
            {
                Database db = server.SmoSQLServer.Databases[databaseName];
                output = (null != db);
            }
            catch (Exception e)
            {
                if (e.InnerException != null)
                {
                    errorString = errorString + e.InnerException.Message;
                }
                errorString = errorString + e.Message;
                ManagedLogging.EvEventLogger.Instance.DebugLvl(1, ManagedLogging.EvEventLogger.Instance.GetMethodName(MethodInfo.GetCurrentMethod().ReflectedType.FullName, MethodInfo.GetCurrentMethod().Name), e.ToString());
                bReturn = false;
            }
            return bReturn;
        } // L0..
        #endregion

        #region " Run query with or without results "
        /// <summary>
        /// Runs the given T-SQL on the server's connection and hands back the DataSet; oDataSet is
        /// null on every false path.
        /// </summary>
        public bool RunQueryWithResults(CVSQLServer server, string sQuery, out DataSet oDataSet, ref string errorString)
        {// L0..
            bool bReturn = true;
            oDataSet = null;
            try
            {
                if (!server.IsConnected)
                {
                    errorString = "Not connected to server. Call connect first.";
                    return false;
                }
                // Whatever batch the caller passed runs unchanged; this method adds no validation
                // or parameters.
                oDataSet = server.SmoSQLServer.ConnectionContext.ExecuteWithResults(sQuery);
                return true;
            }
            catch (Exception e)
            {
                if (e.InnerException != null)
                {
                    errorString = errorString + e.InnerException.Message;
                }
                errorString = errorString + e.Message;
                ManagedLogging.EvEventLogger.Instance.DebugLvl(1, ManagedLogging.EvEventLogger.Instance.GetMethodName(MethodInfo.GetCurrentMethod().ReflectedType.FullName, MethodInfo.GetCurrentMethod().Name), e.ToString());
                bReturn = false;
            }
            return bReturn;
        }// L0..

        /// <summary>
        /// Counterpart of RunQueryWithResults for statements whose results are not needed; only
        /// success or the failure text is returned.
        /// </summary>
        public bool RunQueryWithoutResults(CVSQLServer server, string sQuery, ref string errorString)
        {// L0..
            bool bReturn = true;
            try
            {
                if (!server.IsConnected)
                {
                    errorString = "Not connected to server. Call connect first.";
                    return false;
                }
                server.SmoSQLServer.ConnectionContext.ExecuteNonQuery(sQuery);
                return true;
            }
            catch (Exception e)
            {
                if (e.InnerException != null)
                {
                    errorString = errorString + e.InnerException.Message;
                }
                errorString = errorString + e.Message;
                ManagedLogging.EvEventLogger.Instance.DebugLvl(1, ManagedLogging.EvEventLogger.Instance.GetMethodName(MethodInfo.GetCurrentMethod().ReflectedType.FullName, MethodInfo.GetCurrentMethod().Name), e.ToString());
                bReturn = false;
            }
            return bReturn;
        }// L0
        #endregion

        #region " Shrink truncate database "
        /// <summary>
        /// Decodes a list of database names plus a shrink method name and target percent, then
        /// shrinks each database in list order through SMO. The first failure stops the loop;
        /// databases shrunk before it stay shrunk and false is returned with the message appended.
        /// </summary>
        public bool ShrinkTruncateDatabase(CVSQLServer server, string shrinkDatabaseRequest, ref string errorString)
        {
            bool bReturn = true;
            try
            {
                if (!server.IsConnected)
                {
                    errorString = "Not connected to server. Call connect first.";
                    return false;
                }

                SQLiDAMsg.ShrinkTruncateDatabaseRequest dbReq = new SQLiDAMsg.ShrinkTruncateDatabaseRequest();
                XmlManagedMsg.XMLDecoder.ReadXml(shrinkDatabaseRequest, dbReq);
                foreach (string dbName in dbReq.databaseList)
                {
                    // An unknown name yields null, and the Shrink call throws into the handler for
                    // that database.
                    Database scopedDb = server.SmoSQLServer.Databases[dbName];
                    // Parsed case-insensitively for each database, so truncateonly gives
                    // ShrinkMethod.TruncateOnly; an unknown method name throws ArgumentException
                    // before that database is touched.
                    ShrinkMethod oMethod = (ShrinkMethod)Enum.Parse(typeof(ShrinkMethod), dbReq.operationType, true);
                    // targetPercent is cast to int before it is passed to Shrink.
                    scopedDb.Shrink((int)dbReq.targetPercent, oMethod);
                }
                return bReturn;
            }
            catch (Exception e)
            {
                if (e.InnerException != null)
                {
                    errorString = errorString + e.InnerException.Message;
                }
                errorString = errorString + e.Message;
                ManagedLogging.EvEventLogger.Instance.DebugLvl(1, ManagedLogging.EvEventLogger.Instance.GetMethodName(MethodInfo.GetCurrentMethod().ReflectedType.FullName, MethodInfo.GetCurrentMethod().Name), e.ToString());
                bReturn = false;
            }
            return bReturn;
        }
        #endregion

        #region " Get Database Content "
        /// <summary>
        /// Builds a DatabaseContents of filegroups and their files, with ids, physical and logical
        /// names, sizes and maximum sizes, and encodes it into xmlDatabaseContent. It needs a
        /// non-empty name and the Normal bit in the database status; a database with no filegroups,
        /// or a filegroup with no files, returns false with a message. A null name throws at Length
        /// and is reported by the outer handler.
        /// </summary>
        public bool GetDatabaseContents(CVSQLServer server, string databaseName, out string xmlDatabaseContent, ref string errorString)
        { //L0.
            bool bReturn = true;

            xmlDatabaseContent = "";
            try
            {
                if (databaseName.Length == 0)
                {
                    errorString = "DatabaseName is NULL.";
                    return false;
                }
                try
                {
                    DatabaseContents databaseContents = new DatabaseContents();

                    Database db = server.SmoSQLServer.Databases[databaseName];
                    // Status is a flags value and only the Normal bit is tested, so
                    // Normal|AutoClosed passes while a status without Normal fails.
                    if ((db.Status & DatabaseStatus.Normal) != DatabaseStatus.Normal)
                    {
                        errorString = "The database " + databaseName + "is not available.";
                        return false;
                    }
                    int fileGroupsCount = db.FileGroups.Count;
                    if (fileGroupsCount == 0)
                    {
                        errorString = "No file and file groups found in [" + databaseName + "].";
                        return false;
                    }
                    databaseContents.groupList = new List<DBFileGroup>();
                    for (int i = 0; i < fileGroupsCount; i++)
                    {
                        int fileCount = db.FileGroups[i].Files.Count;
                        DBFileGroup fileGroup = new DBFileGroup();
                        if (fileCount == 0)
                        {
                            errorString = "No file found in " + db.FileGroups[i].Name + "in database " + databaseName + ".";
                            return false;
                        }

                        // Ids are cast to ulong and SMO's floating sizes to long, so any
                        // fractional part is dropped.
                        fileGroup.id = (ulong)db.FileGroups[i].ID;
                        fileGroup.name = db.FileGroups[i].Name;
                        fileGroup.size = (long)db.FileGroups[i].Size;
                        fileGroup.fileList = new List<DBFile>();
                        for (int j = 0; j < fileCount; j++)
                        {
                            DBFile file = new DBFile();
                            file.id = (ulong)db.FileGroups[i].Files[j].ID;
                            file.name = db.FileGroups[i].Files[j].FileName;
                            file.logicalName = db.FileGroups[i].Files[j].Name;
                            file.size = (long)db.FileGroups[i].Files[j].Size;
                            // systemDbFlags is a database-level value copied onto every file: 1
                            // when SMO marks the database as a system object, 0 otherwise.
                            file.systemDbFlags = (db.IsSystemObject) ? (ulong)1 : (ulong)0;
                            // MaxSize is copied as SMO reports it and cast to long like the size.
                            file.maxSize = (long)db.FileGroups[i].Files[j].MaxSize;

                            fileGroup.fileList.Add(file);
                        }
                        databaseContents.groupList.Add(fileGroup);
                    }
                    // Encoding runs only after every group has files, so an early false return
                    // leaves xmlDatabaseContent empty.
                    xmlDatabaseContent = XmlManagedMsg.XMLEncoder.encode(databaseContents);
                }
                catch (Exception e)
                {
                    // The inner handler logs only the exception text; the outer one also logs the
                    // server and database names.
                    if (e.InnerException != null)
                    {
                        errorString = errorString + e.InnerException.Message;
                    }
                    errorString = errorString + e.Message;
                    ManagedLogging.EvEventLogger.Instance.DebugLvl(1, ManagedLogging.EvEventLogger.Instance.GetMethodName(MethodInfo.GetCurrentMethod().ReflectedType.FullName, MethodInfo.GetCurrentMethod().Name), e.ToString());
                    return false;
                }
            }
            catch (Exception e)
            {
                if (e.InnerException != null)
                {
                    errorString = errorString + e.InnerException.Message;
                }
                errorString = errorString + e.Message;
                ManagedLogging.EvEventLogger.Instance.DebugLvl(1, ManagedLogging.EvEventLogger.Instance.GetMethodName(MethodInfo.GetCurrentMethod().ReflectedType.FullName, MethodInfo.GetCurrentMethod().Name), "Server = {0}, Database = {1}", server.InstanceName, databaseName);
                ManagedLogging.EvEventLogger.Instance.DebugLvl(1, ManagedLogging.EvEventLogger.Instance.GetMethodName(MethodInfo.GetCurrentMethod().ReflectedType.FullName, MethodInfo.GetCurrentMethod().Name), errorString);
                bReturn = false;
            }
            return bReturn;
        }//L0
        #endregion

        #region " Get Database Id "
        /// <summary>
        /// Returns SMO's ID of the named database as ulong. An empty name returns false with a
        /// message, and an unknown name fails on the null lookup inside the inner handler; dbId
        /// stays 0 on every false path.
        /// </summary>
        public bool GetDatabaseId(CVSQLServer server, string databaseName, out ulong dbId, ref string errorString)
        { //L0.
            bool bReturn = true;

            dbId = 0;
            try
            {
                if (databaseName.Length == 0)
                {
                    errorString = "DatabaseName is NULL.";
                    return false;
                }
                try
                {
                    dbId = (ulong)server.SmoSQLServer.Databases[databaseName].ID;
                }
                catch (Exception e)
                {
                    if (e.InnerException != null)
                    {
                        errorString = errorString + e.InnerException.Message;
                    }
                    errorString = errorString + e.Message;
                    ManagedLogging.EvEventLogger.Instance.DebugLvl(1, ManagedLogging.EvEventLogger.Instance.GetMethodName(MethodInfo.GetCurrentMethod().ReflectedType.FullName, MethodInfo.GetCurrentMethod().Name), e.ToString());
                    return false;
                }
            }
            catch (Exception e)
            {
                if (e.InnerException != null)
                {
                    errorString = errorString + e.InnerException.Message;
                }
                errorString = errorString + e.Message;
                ManagedLogging.EvEventLogger.Instance.DebugLvl(1, ManagedLogging.EvEventLogger.Instance.GetMethodName(MethodInfo.GetCurrentMethod().ReflectedType.FullName, MethodInfo.GetCurrentMethod().Name), "Server = {0}, Database = {1}", server.InstanceName, databaseName);
                ManagedLogging.EvEventLogger.Instance.DebugLvl(1, ManagedLogging.EvEventLogger.Instance.GetMethodName(MethodInfo.GetCurrentMethod().ReflectedType.FullName, MethodInfo.GetCurrentMethod().Name), errorString);
                bReturn = false;
            }
            return bReturn;
        }//L0
        #endregion

        #region " Database State "
        /// <summary>
        /// output stays true unless any of the listed bits is set in status. Normal, AutoClosed or
        /// Shutdown alone leave output true, while Offline|AutoClosed gives false because the
        /// Offline bit is present. On failure errorString is overwritten, not appended to.
        /// </summary>
        public bool IsDatabaseOnline(DatabaseStatus status,ref bool output, ref string errorString)
        {
            bool bReturn = true;
            try
            {
                output = true;
                if ((DatabaseStatus.Restoring == (status & DatabaseStatus.Restoring))
                    || (DatabaseStatus.RecoveryPending == (status & DatabaseStatus.RecoveryPending))
                    || (DatabaseStatus.Recovering == (status & DatabaseStatus.Recovering))
                    || (DatabaseStatus.Suspect == (status & DatabaseStatus.Suspect))
                    || (DatabaseStatus.Offline == (status & DatabaseStatus.Offline))
                    || (DatabaseStatus.Inaccessible == (status & DatabaseStatus.Inaccessible))
                    || (DatabaseStatus.Standby == (status & DatabaseStatus.Standby))
                    || (DatabaseStatus.EmergencyMode == (status & DatabaseStatus.EmergencyMode))
                    )
                {
                    output = false;
                }
            }
            catch (Exception e)
            {
                bReturn = false;
                errorString = e.ToString();
                ManagedLogging.EvEventLogger.Instance.DebugLvl(1, ManagedLogging.EvEventLogger.Instance.GetMethodName(MethodInfo.GetCurrentMethod().ReflectedType.FullName, MethodInfo.GetCurrentMethod().Name), e.ToString());
                output = false;
                return false;
            }
            return bReturn;
        }

        /// <summary>
        /// These names are matched case-insensitively by ParseStateStringtoGetStates; they are
        /// public, static and writable, so changing one changes which text the parser accepts.
        /// </summary>
        public static string sRestoring = "Restoring";
        public static string sRecoveryPending = "RecoveryPending";
        public static string sRecovering = "Recovering";
        public static string sSuspect = "Suspect";
        public static string sOffline = "Offline";
        public static string sInaccessible = "Inaccessible";
        public static string sAutoClosed = "AutoClosed";
        public static string sStandby = "Standby";
        public static string sShutdown = "Shutdown"; 
        public static string sEmergencyMode = "EmergencyMode";

        /// <summary>
        /// Splits the text on ';' and appends matching DatabaseStatus values to the caller's list
        /// without clearing it, so repeated names or calls add duplicates. For example
        /// offline;Suspect adds Offline, Suspect and the combined Shutdown|RecoveryPending. Unknown
        /// or empty tokens, such as one after a trailing ';', add nothing, and tokens are not
        /// trimmed, so a leading space stops a match. A null input throws into the handler, which
        /// returns false.
        /// </summary>
        public bool ParseStateStringtoGetStates(string sDbStatesString, ref List<DatabaseStatus> nDbStateList,
            ref string errorString)
        {
            try
            {
                // The pattern is a literal semicolon, so Regex.Split behaves like a plain split
                // here.
                String[] states = Regex.Split(sDbStatesString, ";");
                foreach (string state in states)
                {
                    if (0 == string.Compare(state, sAutoClosed, true))
                    {
                        nDbStateList.Add(DatabaseStatus.AutoClosed);
                    }
                    else if (0 == string.Compare(state, sEmergencyMode, true))
                    {
                        nDbStateList.Add(DatabaseStatus.EmergencyMode);
                    }
                    else if (0 == string.Compare(state, sShutdown, true))
                    {
                        nDbStateList.Add(DatabaseStatus.Shutdown);
                    }
                    else if (0 == string.Compare(state, sStandby, true))
                    {
                        nDbStateList.Add(DatabaseStatus.Standby);
                    }
                    else if (0 == string.Compare(state, sInaccessible, true))
                    {
                        nDbStateList.Add(DatabaseStatus.Inaccessible);
                    }
                    else if (0 == string.Compare(state, sOffline, true))
                    {
                        nDbStateList.Add(DatabaseStatus.Offline);
                    }
                    else if (0 == string.Compare(state, sSuspect, true))
                    {
                        nDbStateList.Add(DatabaseStatus.Suspect);
                        // Suspect adds a second entry: the single combined value
                        // Shutdown|RecoveryPending, not the two flags as separate entries.
                        nDbStateList.Add(DatabaseStatus.Shutdown | DatabaseStatus.RecoveryPending);
                    }
                    else if (0 == string.Compare(state, sRecovering, true))
                    {
                        nDbStateList.Add(DatabaseStatus.Recovering);
                    }
                    else if (0 == string.Compare(state, sRecoveryPending, true))
                    {
                        nDbStateList.Add(DatabaseStatus.RecoveryPending);
                    }
                    else if (0 == string.Compare(state, sRestoring, true))
                    {
                        nDbStateList.Add(DatabaseStatus.Restoring);
                    }
                }
            }
            catch (Exception e)
            {
                if (e.InnerException != null)
                {
                    errorString = errorString + e.InnerException.Message;
                }
                errorString = errorString + e.Message;
                ManagedLogging.EvEventLogger.Instance.DebugLvl(1, ManagedLogging.EvEventLogger.Instance.GetMethodName(MethodInfo.GetCurrentMethod().ReflectedType.FullName, MethodInfo.GetCurrentMethod().Name), e.ToString());
                return false;
            }
            // Success is returned even when no token matched and the list gained nothing.
            return true;
        }
        #endregion
        #endregion
    }
}
