/*
 * Part of SPRestore that restores SharePoint content straight into the content database and
 * unpacks combined backup files. A backed-up row arrives as a Hashtable of column name to string
 * value. CanPerformDBRestore checks that the row belongs to the target site, web or list, and
 * ReplaceContainerIDs rewrites those IDs to point at a new target. getInsertIntoQuery and the
 * delete methods turn the row into T-SQL from SQLQueries templates, run through the process-wide
 * CSingletonSPSQLConnection. The rest are overridable hooks that do nothing by default, a date
 * converter that uses the parent web's time zone, and SplitFileIntoMetaAndBinaryData, which splits
 * a length-prefixed file into its metadata and binary parts.
 */
using System;
using System.Reflection;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Runtime.CompilerServices;
using Microsoft.Win32;

using System.Web.Configuration;

using SPDocInterface;
using ManagedLogging;

using System.DirectoryServices;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.WebPartPages;
using System.Data;
using SPSQLConnection;
using System.Data.SqlClient;

namespace SP2K3DocServer
{
    public partial class SPRestore : ISPRestore
    {
        /// <summary>
        /// Fixed script locations for generated delete and insert statements; being protected
        /// static, they are shared by every instance and subclass.
        /// </summary>
        protected static string DELETEDOCQUERYFILE = @"C:\DeleteQuery.sql";
        protected static string INSERTDOCQUERYFILE = @"C:\InsertQuery.sql";
        private static IFormatProvider format = null;

        /// <summary>
        /// Pairs each SPListTemplateType's integer value with its name, 16 entries in all. The
        /// array is public and static, so any caller can read or replace its elements for the whole
        /// process.
        /// </summary>
        public static SharePointListTemplateType[] SPListTypes = 
        {
            new SharePointListTemplateType((int)SPListTemplateType.Announcements, "Announcements"),
            new SharePointListTemplateType((int)SPListTemplateType.Contacts, "Contacts"),
            new SharePointListTemplateType((int)SPListTemplateType.CustomGrid, "CustomGrid"),
            new SharePointListTemplateType((int)SPListTemplateType.DiscussionBoard, "DiscussionBoard"),
            new SharePointListTemplateType((int)SPListTemplateType.Events, "Events"),
            new SharePointListTemplateType((int)SPListTemplateType.GenericList, "GenericList"),
            new SharePointListTemplateType((int)SPListTemplateType.IssueTracking, "IssueTracking"),
            new SharePointListTemplateType((int)SPListTemplateType.Links, "Links"),
            new SharePointListTemplateType((int)SPListTemplateType.ListTemplateCatalog, "ListTemplateCatalog"),
            new SharePointListTemplateType((int)SPListTemplateType.Survey, "Survey"),
            new SharePointListTemplateType((int)SPListTemplateType.Tasks, "Tasks"),
            new SharePointListTemplateType((int)SPListTemplateType.WebPartCatalog, "WebPartCatalog"),
            new SharePointListTemplateType((int)SPListTemplateType.WebTemplateCatalog, "WebTemplateCatalog"),
            new SharePointListTemplateType((int)SPListTemplateType.DocumentLibrary, "DocumentLibrary"),
            new SharePointListTemplateType((int)SPListTemplateType.PictureLibrary, "PictureLibrary"),
            new SharePointListTemplateType((int)SPListTemplateType.XMLForm, "XMLForm")
        };

        /// <summary>
        /// Decides whether a backed-up row may be written back under the given target by comparing
        /// its container IDs with the target IDs, ignoring case. For example, SiteId "ABC" matches
        /// siteId "abc". Each table checks its own columns, and the alldocversions branch also
        /// needs a matching document row from IsUIVersionPresent. Table names not listed here pass
        /// with true.
        /// </summary>
        public bool CanPerformDBRestore(System.Collections.Hashtable attributeMap, string databaseName, string tableName, string webId, string siteId, string listId, string dirName, string leafName)
        {
            try
            {
                // A null tableName throws here, and the catch below turns that into false.
                if (tableName.ToLower() == ("alldocversions"))
                {
                    string sSiteId = (string)attributeMap["SiteId"];
                    string sId = (string)attributeMap["Id"];
                    if (sSiteId.ToLower().CompareTo(siteId.ToLower()) != 0) return false;
                    // A version row is only accepted when the query finds a matching row for its
                    // Id at the same directory, leaf and containers.
                    return IsUIVersionPresent(sId, databaseName, webId, siteId, listId, dirName, leafName);
                }
                else if (tableName.ToLower() == ("alldocs"))
                {
                    string sSiteId = (string)attributeMap["SiteId"];
                    string sListId = (string)attributeMap["ListId"];
                    string sWebId = (string)attributeMap["WebId"];
                    // All three IDs must match. Any one mismatch rejects the row.
                    if (sWebId.ToLower().CompareTo(webId.ToLower()) != 0 || sSiteId.ToLower().CompareTo(siteId.ToLower()) != 0 || sListId.ToLower().CompareTo(listId.ToLower()) != 0) return false;
                }
                else if (tableName.ToLower() == ("alluserdata"))
                {
                    // alluserdata stores its container columns with a tp_ prefix, so the plain
                    // keys used for the other tables would not be found here.
                    string sSiteId = (string)attributeMap["tp_SiteId"];
                    string sListId = (string)attributeMap["tp_ListId"];
                    if (sSiteId.ToLower().CompareTo(siteId.ToLower()) != 0 || sListId.ToLower().CompareTo(listId.ToLower()) != 0) return false;
                }
                else if (tableName.ToLower() == ("alldocstreams"))
                {
                    string sSiteId = (string)attributeMap["SiteId"];
                    if (sSiteId.ToLower().CompareTo(siteId.ToLower()) != 0) return false;
                }
            }
            catch (Exception ex)
            {
                // A missing key gives null, and calling ToLower on null throws. Every exception in
                // this method becomes a refusal instead of being propagated.
                ex.ToString();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Builds one DELETE statement for the row's table from its key columns and runs it. It
        /// returns false and logs the statement when the query reports failure. On an exception it
        /// returns false and passes the message back through errExceptionMsg. Five table names are
        /// recognised, compared in lower case.
        /// </summary>
        public bool DeleteTableEntries(string databaseName, string tableName, System.Collections.Hashtable attributeMap, ref string errExceptionMsg)
        {
            bool bStatus = true;

            try
            {
                SPSQLConnection.CSingletonSPSQLConnection msSQLConnection = SPSQLConnection.CSingletonSPSQLConnection.GetInstance();
                DataSet ds;

                // If the table name matches none of the branches, this stays empty and is still
                // passed to runQueryWithResults below.
                String strQueryToExecute = "";
                if (tableName.ToLower() == ("alldocs"))
                {
                    string sDirName = (string)attributeMap["DirName"];
                    string sLeafName = (string)attributeMap["LeafName"];
                    string sSiteId = (string)attributeMap["SiteId"];
                    string sListId = (string)attributeMap["ListId"];
                    string sUiVersion = (string)attributeMap["UIVersionString"];
                    string sId = (string)attributeMap["Id"];
                    string sLevel = (string)attributeMap["Level"];
                    // Single quotes in the directory and leaf names are doubled so they stay valid
                    // T-SQL literals, for example O'Brien.doc becomes O''Brien.doc. Other values
                    // are inserted as they are. Placeholders run {0} database, {1} dir, {2} leaf,
                    // {3} site, {4} list, {5} UI version, {6} id, {7} level, and the template must
                    // use the same order.
                    strQueryToExecute = String.Format(SQLQueries.deleteAllDocsQuery, databaseName, sDirName.Replace("'", "''"), sLeafName.Replace("'", "''"), sSiteId, sListId, sUiVersion, sId, sLevel);
                }
                else if (tableName.ToLower() == ("alldocstreams"))
                {
                    string sId = (string)attributeMap["Id"];
                    string sSiteId = (string)attributeMap["SiteId"];
                    string sLevel = (string)attributeMap["Level"];
                    strQueryToExecute = String.Format(SQLQueries.deleteAllDocStreamsQuery, databaseName, sId, sSiteId, sLevel);
                }
                else if (tableName.ToLower() == ("alldocversions"))
                {
                    string sId = (string)attributeMap["Id"];
                    string sSiteId = (string)attributeMap["SiteId"];
                    string sVersion = (string)attributeMap["Version"];
                    strQueryToExecute = string.Format(SQLQueries.deleteAllDocVersionsQuery, databaseName, sId, sSiteId, sVersion);
                }
                else if (tableName.ToLower() == ("alluserdata"))
                {
                    string sId = (string)attributeMap["tp_ID"];
                    string sSiteId = (string)attributeMap["tp_SiteId"];
                    string sListId = (string)attributeMap["tp_ListId"];
                    string sRowOrdinal = (string)attributeMap["tp_RowOrdinal"];
                    string sLevel = (string)attributeMap["tp_Level"];
                    string sCalculatedVersion = (string)attributeMap["tp_CalculatedVersion"];
                    // Argument order here is id, list, then site, so deleteAllUserDataQuery must
                    // expect {2} as the list and {3} as the site.
                    strQueryToExecute = string.Format(SQLQueries.deleteAllUserDataQuery, databaseName, sId, sListId, sSiteId, sRowOrdinal, sLevel, sCalculatedVersion);
                }
                else if (tableName.ToLower() == ("alluserdatajunctions"))
                {
                    // The key is tp_Id here but tp_ID in the alluserdata branch. With the default
                    // Hashtable comparer keys are case-sensitive, so each table's map must use its
                    // own spelling.
                    string sId = (string)attributeMap["tp_Id"];
                    string sSiteId = (string)attributeMap["tp_SiteId"];
                    string sDirName = (string)attributeMap["tp_DirName"];
                    string sLeafName = (string)attributeMap["tp_LeafName"];
                    string sLevel = (string)attributeMap["tp_Level"];
                    string sUIVersion = (string)attributeMap["tp_UIVersion"];
                    string sCalculatedVersion = (string)attributeMap["tp_CalculatedVersion"];
                    strQueryToExecute = string.Format(SQLQueries.deleteAllUserDataJunctionsQuery, databaseName, sId, sSiteId, sDirName.Replace("'", "''"), sLeafName.Replace("'", "''"), sLevel, sUIVersion, sCalculatedVersion);
                }

                // The returned DataSet is ignored. Only the success flag decides the result.
                bStatus = msSQLConnection.runQueryWithResults(strQueryToExecute, out ds);
                if (!bStatus)
                {
                    EvEventLogger.Instance.DebugLvl(3, EvEventLogger.Instance.GetMethodName(MethodBase.GetCurrentMethod().ReflectedType.FullName, MethodBase.GetCurrentMethod().Name), "Failed to delete entries " + strQueryToExecute);
                    return false;
                }
            }
            catch (Exception ex)
            {
                // errExceptionMsg is only set here. A failed query is logged but leaves it
                // unchanged.
                errExceptionMsg = ex.Message;
                return false;
            }

            return bStatus;
        }

        /// <summary>
        /// Narrower delete that handles only alldocs and alldocstreams, running the query inside
        /// each branch. For any other table name nothing runs and the method returns true.
        /// </summary>
        public bool deleteTableEntries(string databaseName, string tableName, System.Collections.Hashtable attributeMap, ref string errExceptionMsg)
        {
            bool bStatus = true;

            try
            {
                SPSQLConnection.CSingletonSPSQLConnection msSQLConnection = SPSQLConnection.CSingletonSPSQLConnection.GetInstance();
                DataSet ds;

                if (tableName.ToLower() == ("alldocs"))
                {
                    string sDirName = (string)attributeMap["DirName"];
                    string sLeafName = (string)attributeMap["LeafName"];
                    string sSiteId = (string)attributeMap["SiteId"];
                    string sListId = (string)attributeMap["ListId"];
                    string sUiVersion = (string)attributeMap["UIVersionString"];
                    string sId = (string)attributeMap["Id"];
                    string sLevel = (string)attributeMap["Level"];
                    // Same template and argument order as DeleteTableEntries, including the
                    // doubled quotes in the directory and leaf names.
                    String strQueryToExecute = String.Format(SQLQueries.deleteAllDocsQuery, databaseName, sDirName.Replace("'", "''"), sLeafName.Replace("'", "''"), sSiteId, sListId, sUiVersion, sId, sLevel);

                    bStatus = msSQLConnection.runQueryWithResults(strQueryToExecute, out ds);
                    if (!bStatus)
                    {
                        EvEventLogger.Instance.DebugLvl(3, EvEventLogger.Instance.GetMethodName(MethodBase.GetCurrentMethod().ReflectedType.FullName, MethodBase.GetCurrentMethod().Name), "Failed to delete entries from Alldocs table" + strQueryToExecute);
                        return false;
                    }
                }
                else if (tableName.ToLower() == ("alldocstreams"))
                {
                    string sId = (string)attributeMap["Id"];
                    string sSiteId = (string)attributeMap["SiteId"];
                    string sLevel = (string)attributeMap["Level"];
                    String strQueryToExecute = string.Format(SQLQueries.deleteAllDocStreamsQuery, databaseName, sId, sSiteId, sLevel);

                    bStatus = msSQLConnection.runQueryWithResults(strQueryToExecute, out ds);
                    if (!bStatus)
                    {
                        EvEventLogger.Instance.DebugLvl(3, EvEventLogger.Instance.GetMethodName(MethodBase.GetCurrentMethod().ReflectedType.FullName, MethodBase.GetCurrentMethod().Name), "Failed to delete entries from Alldocs table");
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                errExceptionMsg = ex.Message;
                return false;
            }

            return bStatus;
        }
       
        /// <summary>
        /// Looks up the document row for a path in the given web, site and list. On success it
        /// writes the first column of the first row into Id as a string. It returns false with Id
        /// unchanged when the query fails or finds no rows, so callers must check the result before
        /// using Id.
        /// </summary>
        public bool GetUIVersionID(ref string Id, string databaseName, string webId, string siteId, string listId, string dirName, string leafName)
        {
            SPSQLConnection.CSingletonSPSQLConnection msSQLConnection = SPSQLConnection.CSingletonSPSQLConnection.GetInstance();

            DataSet ds;
            // Quotes are doubled only in the two name values. The three IDs are inserted as they
            // are.
            String strQueryToExecute = string.Format(SQLQueries.getUIVersionIDQuery, databaseName, dirName.Replace("'", "''"), leafName.Replace("'", "''"), webId, siteId, listId);
            bool bStatus = msSQLConnection.runQueryWithResults(strQueryToExecute, out ds);
            if (!bStatus)
            {
                EvEventLogger.Instance.DebugLvl(3, EvEventLogger.Instance.GetMethodName(MethodBase.GetCurrentMethod().ReflectedType.FullName, MethodBase.GetCurrentMethod().Name), "Failed to run query " + strQueryToExecute);
                return false;
            }
            EvEventLogger.Instance.DebugLvl(3, EvEventLogger.Instance.GetMethodName(MethodBase.GetCurrentMethod().ReflectedType.FullName, MethodBase.GetCurrentMethod().Name), strQueryToExecute);

            if (ds.Tables[0].Rows.Count == 0)
            {
                EvEventLogger.Instance.DebugLvl(3, EvEventLogger.Instance.GetMethodName(MethodBase.GetCurrentMethod().ReflectedType.FullName, MethodBase.GetCurrentMethod().Name), "Return GUI Version ID false");
                return false;
            }
            // Only the first row and first column are read, and any further rows are ignored. A
            // database NULL becomes an empty string through DBNull's ToString.
            Id = ds.Tables[0].Rows[0][0].ToString();
            EvEventLogger.Instance.DebugLvl(3, EvEventLogger.Instance.GetMethodName(MethodBase.GetCurrentMethod().ReflectedType.FullName, MethodBase.GetCurrentMethod().Name), Id);

            return true;
        }

        /// <summary>
        /// Runs UIVersionIDQuery for the given Id at a path and container. It returns true exactly
        /// when the query succeeds and yields at least one row, and false on query failure or an
        /// empty result.
        /// </summary>
        public bool IsUIVersionPresent(string Id, string databaseName, string webId, string siteId, string listId, string dirName, string leafName)
        {
            SPSQLConnection.CSingletonSPSQLConnection msSQLConnection = SPSQLConnection.CSingletonSPSQLConnection.GetInstance();
            DataSet ds;
            // Placeholder order differs from getUIVersionIDQuery: {3} is the Id, and the web, site
            // and list IDs move to {4}, {5} and {6}.
            String strQueryToExecute = string.Format(SQLQueries.UIVersionIDQuery, databaseName, dirName.Replace("'", "''"), leafName.Replace("'", "''"), Id, webId, siteId, listId);
            bool bStatus = msSQLConnection.runQueryWithResults(strQueryToExecute, out ds);
            if (!bStatus)
            {
                EvEventLogger.Instance.DebugLvl(3, EvEventLogger.Instance.GetMethodName(MethodBase.GetCurrentMethod().ReflectedType.FullName, MethodBase.GetCurrentMethod().Name), "Failed to run query " + strQueryToExecute);
                return false;
            }
            
            EvEventLogger.Instance.DebugLvl(3, EvEventLogger.Instance.GetMethodName(MethodBase.GetCurrentMethod().ReflectedType.FullName, MethodBase.GetCurrentMethod().Name), strQueryToExecute);
            if (ds.Tables[0].Rows.Count == 0)
            {
                EvEventLogger.Instance.DebugLvl(3, EvEventLogger.Instance.GetMethodName(MethodBase.GetCurrentMethod().ReflectedType.FullName, MethodBase.GetCurrentMethod().Name), "Return GUI Version ID false");
                return false;
            }
            Id = ds.Tables[0].Rows[0][0].ToString();
            EvEventLogger.Instance.DebugLvl(3, EvEventLogger.Instance.GetMethodName(MethodBase.GetCurrentMethod().ReflectedType.FullName, MethodBase.GetCurrentMethod().Name), Id);

            return true;
        }

        /// <summary>
        /// Points a backed-up row at a new container by overwriting whichever ID keys the map
        /// already has. Keys that are absent are not added, so the row's column set, and with it
        /// the INSERT built from it, stays the same. The Hashtable is changed in place and the
        /// method always returns true.
        /// </summary>
        public bool ReplaceContainerIDs(ref System.Collections.Hashtable attributeMap, string databaseName, string tableName, string webId, string siteId, string listId,
                                        string dirName, string leafName)
        {
            if (attributeMap.ContainsKey("WebId")) attributeMap["WebId"] = webId;
            if (attributeMap.ContainsKey("SiteId")) attributeMap["SiteId"] = siteId;
            if (attributeMap.ContainsKey("tp_SiteId")) attributeMap["tp_SiteId"] = siteId;
            if (attributeMap.ContainsKey("ListId")) attributeMap["ListId"] = listId;
            if (attributeMap.ContainsKey("tp_ListId")) attributeMap["tp_ListId"] = listId;
            return true;
        }

        /// <summary>
        /// Splits concatenated statements on their leading keyword. The text before the first space
        /// is the separator, and each nonempty piece is given that separator and a space again. For
        /// example, "GO a GO b" gives "GO  a " and "GO  b". Input with no space makes IndexOf
        /// return -1, and Substring then throws.
        /// </summary>
        public string[] splitQueryOutput(string output)
        {
            List<string> resArr = new List<string>();
            int indexStart = output.IndexOf(' ');
            string splitStr = output.Substring(0, indexStart);
            string[] arrOutputQueries = output.Split(new string[] { splitStr }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < arrOutputQueries.Length; i++) resArr.Add(splitStr + ' ' + arrOutputQueries[i]);
            return resArr.ToArray();
        }

        /// <summary>
        /// Builds a "USE [db]" line followed by one INSERT statement for the row. Columns follow
        /// the order of the attributes list. A column is left out of both the column list and the
        /// values when SQLQueries.getColumnType returns an empty type for it in this table. Each
        /// value is written as the SQL literal that getColumnValue produces for that type.
        /// </summary>
        public string getInsertIntoQuery(String databaseName, string tableName, List<String> attributes, Hashtable attributesMap, string row)
        {
            StringBuilder query = new StringBuilder();
            StringBuilder queryValues = new StringBuilder();
            StringBuilder queryColumns = new StringBuilder();

            query.AppendLine();
            query.Append("USE [" + databaseName + "]");
            query.AppendLine();
            query.AppendLine();

            query.Append("Insert into " + tableName + " ( ");

            for (int i = 0; i < attributes.Count; i++)
            {
                string attributeName = attributes[i];
                string attributeValue = (string)attributesMap[attributeName];

                string type = SQLQueries.getColumnType(attributes[i], tableName);
                // The value is formatted before the type check, so it is also formatted for
                // columns that are then skipped.
                string valueToInsert = SQLQueries.getColumnValue(attributeValue, type);
                if (type.Length != 0)
                {
                    queryColumns.Append(attributeName);
                    queryColumns.Append(", ");
                    queryValues.Append(valueToInsert);
                    queryValues.Append(", ");

                    query.Append(attributeName);
                    query.Append(", ");
                }
            }
            // Each kept column left a trailing ", ", and these removals take off the last one. If
            // no column was kept, queryColumns and queryValues are empty, and removing from index
            // -2 throws.
            query.Remove(query.ToString().Length - 2, 2);
            queryColumns.Remove(queryColumns.ToString().Length - 2, 2);
            queryValues.Remove(queryValues.ToString().Length - 2, 2);
            query.Append(" ) ");
            query.AppendLine();
            query.Append("Values ( " + queryValues.ToString() + " )");

            query.AppendLine();
            query.AppendLine();

            return query.ToString();
        }

        /// <summary>
        /// Default hook that reports success without touching any of its ref arguments. Subclasses
        /// override it to supply the real settings.
        /// </summary>
        protected virtual bool GetAuthenticationMode(ref System.Web.Configuration.AuthenticationMode authenticationMode, ref bool allowAnonymous, ref bool useBasicAuth, ref bool useIntegratedWindowsAuth, ref string errExceptionMsg) { return true; }

        /// <summary>
        /// Stores the wait value as given, with no range check, so zero or negative values are
        /// kept.
        /// </summary>
        public void SetXMLModificationValue(int dwWaitForXmlModification)
        {
            iWaitForXmlModification = dwWaitForXmlModification;
        }

        /// <summary>
        /// Default hook that changes nothing on the item. Subclasses override it to apply author,
        /// editor and time values.
        /// </summary>
        protected virtual void UpdateItemSystemProperties(ref SPListItem item, int nModifiedUserId, int nCreatedUserId, DateTime dModified, DateTime dCreated, ref string sErrException) { }

        /// <summary>
        /// Plain pass-through to m_sStubFileContents, with no validation on set.
        /// </summary>
        public string StubFileContents
        {
            set { m_sStubFileContents = value; }
            get { return m_sStubFileContents; }
        }

        protected virtual void UpdateItemProperty(ref SPListItem item) { }

        /// <summary>
        /// Turns a date string into a DateTime. With bToLocalTime false the value moves to the
        /// parent web's regional time zone, and with true it moves to the server's local time. A
        /// null string, a parse failure or any exception gives the current local time instead, and
        /// the last two are logged.
        /// </summary>
        protected virtual DateTime GetDateTime(string sInDateTime, bool bToLocalTime)
        {
            DateTime dt = DateTime.Now.ToLocalTime();

            try
            {
                // The regional settings are read before the null check. If the list or its web
                // cannot be reached, the method falls back to the current time even for null
                // input.
                SPRegionalSettings regSettings = m_otherList.ParentWeb.RegionalSettings;
                SPTimeZone zone = regSettings.TimeZone;

                if(sInDateTime != null)
                {
                    if (DateTime.TryParse(sInDateTime, out dt))
                    {
                        if (bToLocalTime == false)
                        {
                            // A parsed value with no offset has Unspecified kind, and
                            // ToUniversalTime treats it as server local time before SharePoint
                            // shifts it into the web's zone.
                            dt = dt.ToUniversalTime();
                            dt = zone.UTCToLocalTime(dt);  
                        }
                        else
                            dt = dt.ToLocalTime();
                    }
                    else
                    {
                        dt = DateTime.Now.ToLocalTime();
                        EvEventLogger.Instance.DebugLvl(3, EvEventLogger.Instance.GetMethodName(MethodBase.GetCurrentMethod().ReflectedType.FullName, MethodBase.GetCurrentMethod().Name), "Failed to parse input dateTime {0}", sInDateTime);
                    }
                }
            }
            catch (Exception ex)
            {
                EvEventLogger.Instance.DebugLvl(3, EvEventLogger.Instance.GetMethodName(MethodBase.GetCurrentMethod().ReflectedType.FullName, MethodBase.GetCurrentMethod().Name), "Could not convert {0} to dateTime with exception {1}", sInDateTime,ex.ToString());
                dt = DateTime.Now.ToLocalTime();
            }

            return dt;
        }

        protected virtual void VerifyIfFieldExists(ref SPList list, string strInternalName, string strDisplayName) { }

        /// <summary>
        /// Splits a packed file into its header metadata and binary body. The first 4 bytes hold
        /// the metadata length, read by BitConverter in machine byte order, and the rest of the
        /// file is the body. For example, a 110-byte file with header 40 gives 40 metadata bytes
        /// and 110-4-40=66 binary bytes. It returns 0 on success and -1 with the message set on any
        /// exception.
        /// </summary>
        public int SplitFileIntoMetaAndBinaryData(ref string errExceptionMsg, string sFilePathContaingMetaAndBinaryData, string sFilePathContaingMetaData, string sFilePathContaingMetaBinaryData)
        {
            System.Text.Encoding enc = System.Text.Encoding.Unicode;
            UInt32 hdrLen = 0;

            string sMethodName = EvEventLogger.Instance.GetMethodName(MethodBase.GetCurrentMethod().ReflectedType.FullName, MethodBase.GetCurrentMethod().Name);

            try
            {
                EvEventLogger.Instance.DebugLvl(3, sMethodName, "Recieved file {0} to split", sFilePathContaingMetaAndBinaryData);

                Stream st = new FileStream(sFilePathContaingMetaAndBinaryData, FileMode.Open, FileAccess.Read);

                byte[] btHeaderLength = new byte[4];
                st.Read(btHeaderLength, 0, 4);

                hdrLen = BitConverter.ToUInt32(btHeaderLength, 0);

                byte[] btMetaData = new byte[hdrLen];
                st.Read(btMetaData, 0, (int)hdrLen);

                string sMetaData = enc.GetString(btMetaData, 0, btMetaData.Length);

                long nDataLength = 0;

                // If the header claims more bytes than the file holds, this goes negative and the
                // array allocation below throws, which ends in the -1 return.
                nDataLength = (st.Length - 4 - btMetaData.Length);
                byte[] btBinaryData = new byte[nDataLength];

                st.Read(btBinaryData, 0, (int)nDataLength);

                st.Close();

                // Either output path may be null, which skips writing that part. The metadata is
                // written as the raw bytes read, not the decoded string.
                if (sFilePathContaingMetaData != null)
                {
                    // CreateNew throws if the target already exists, so a rerun into the same
                    // folder fails with -1 and no existing file is overwritten.
                    Stream stMetaData = new FileStream(sFilePathContaingMetaData, FileMode.CreateNew, FileAccess.Write);
                    stMetaData.Write(btMetaData, 0, (int)hdrLen);
                    stMetaData.Close();
                }

                if (sFilePathContaingMetaBinaryData != null)
                {
                    Stream stBinaryData = new FileStream(sFilePathContaingMetaBinaryData, FileMode.CreateNew, FileAccess.Write);
                    stBinaryData.Write(btBinaryData, 0, (int)nDataLength);
                    stBinaryData.Close();
                }
            }
            catch (Exception ex)
            {
                // Logged at level 1, which is more severe than the level 3 used for the normal
                // trace messages.
                EvEventLogger.Instance.DebugLvl(1, sMethodName, "Recieved file {0} to split", sFilePathContaingMetaAndBinaryData);
                errExceptionMsg = "Exception: " + ex.Message;
                return -1;
            }

            EvEventLogger.Instance.DebugLvl(3, EvEventLogger.Instance.GetMethodName(MethodBase.GetCurrentMethod().ReflectedType.FullName, MethodBase.GetCurrentMethod().Name), "Successfully split file {0}", sFilePathContaingMetaAndBinaryData);
            return 0;
        }

        /// <summary>
        /// Default hook that returns 0 and leaves the item untouched. Subclasses override it to
        /// apply cached version metadata.
        /// </summary>
        protected virtual int addDocumentVersionMetaData(ref string errExceptionMsg, System.Collections.Hashtable htCachedMetaData, ref SPListItem spListItem)
        {
            return 0;
        }

        /// <summary>
        /// Default hook that does nothing. Subclasses override it to unlink the named field from
        /// the list's content types.
        /// </summary>
        protected virtual void DelinkFieldFromContentType(ref SPList list, string strDisplayName) { }
    }
}
