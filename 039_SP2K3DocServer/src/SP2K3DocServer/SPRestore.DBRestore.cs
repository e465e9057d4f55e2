/*
 * Restores document versions by writing backed-up table rows straight into a SharePoint content
 * database, and supplies default behavior for restore hooks that subclasses can override.
 * RestoreVersionWithDD collects the destination site, web and list IDs from the target folder. It
 * then opens the shared singleton SQL connection, begins a transaction and passes the backup bytes
 * to insertFileVersionEntries. For each row, that method parses the table name and attributes,
 * checks the row with CanPerformDBRestore, deletes any matching existing row with
 * DeleteTableEntries, and rewrites container IDs with ReplaceContainerIDs. It then runs an INSERT
 * built by getInsertIntoQuery, and a false result makes the caller roll back the transaction. The
 * SQL text comes from format strings held by SQLQueries, whose first placeholder is the database
 * name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using System.Text;
using System.Data;
using System.Data.SqlClient;

using Microsoft.SharePoint;

using SPDocInterface;
using SPSQLConnection;

namespace SP2K3DocServer
{	
	public partial class SPRestore : ISPRestore
	{
		/// <summary>
		/// Returns true when sName equals the string form of one of three catalog enum values or
		/// one of the four gallery name fields of this class. Every comparison uses == on strings,
		/// so it is ordinal and case-sensitive: "webpartcatalog" does not match "WebPartCatalog".
		/// </summary>
		public virtual bool IsStandardTemplateGallery(string sName)
		{
			if ( sName == SPListTemplateType.ListTemplateCatalog.ToString() || 
				 sName == SPListTemplateType.WebTemplateCatalog.ToString() || 
				 sName == SPListTemplateType.WebPartCatalog.ToString() ||
				 sName == sSiteTemplateGallery ||
				 sName == sWebPartGallery ||
				 sName == sMasterPageGallery ||
				 sName == sListTemplateGallery )
				return true;
			else
				return false;
		}

		/// <summary>
		/// Only the three catalog template types count as supported here; every other template type
		/// returns false unless a subclass widens the list.
		/// </summary>
		protected virtual bool IsSupportedGallery( SPListTemplateType iType )
		{
			switch( iType )
			{
				case SPListTemplateType.WebTemplateCatalog:
				case SPListTemplateType.WebPartCatalog:
				case SPListTemplateType.ListTemplateCatalog:
					return true;
				default:
					return false;
			}
		}
		
		/// <summary>
		/// Removes the first element named sNodeId whose inner text equals sValue, and writes the
		/// changed XML back into sXMLString. It returns false, leaving the string as it was, when
		/// any argument is empty, the XML does not parse or no element matches.
		/// </summary>
		public bool RemoveXMLNodeWithValue(ref string sXMLString, string sNodeId, string sValue)
		{
			if (sXMLString.Length == 0)
				return false;

			if (sNodeId.Length == 0)
				return false;

			if (0 == sValue.Length)
				return false;

			try
			{
				XmlDocument xmlDoc = new XmlDocument();
				// With no resolver, LoadXml does not fetch external DTDs or entities named in the
				// backup XML.
				xmlDoc.XmlResolver = null;
				xmlDoc.LoadXml(sXMLString);

				bool bNodeFound = false;
				// GetElementsByTagName matches elements at any depth, in document order, so the
				// first match in document order is the one removed.
				XmlNodeList xmlRemoveCollection = xmlDoc.GetElementsByTagName(sNodeId);
				foreach (XmlNode xmlRemove in xmlRemoveCollection)
				{
					string sRemove = xmlRemove.InnerText;
					// String.CompareTo uses a culture-sensitive comparison and returns 0 only for
					// equal text; for example, inner text "Docs" and sValue "Docs" give 0, so that
					// node is removed.
					if (0 == sRemove.CompareTo(sValue))
					{
						XmlNode parent = xmlRemove.ParentNode;
						parent.RemoveChild(xmlRemove);

						bNodeFound = true;
						// Only one node is removed even when several match, and stopping here also
						// keeps the loop off a node list that has just changed.
						break;
					}
				}

				if (bNodeFound)
				{
					StringWriter swRemove = new StringWriter();
					// The whole document is serialized again, so sXMLString is replaced by the
					// writer's output rather than edited in place.
					XmlTextWriter xmlRemoveWriter = new XmlTextWriter(swRemove);
					xmlDoc.WriteTo(xmlRemoveWriter);

					sXMLString = swRemove.ToString();
					return true;
				}
			}
			catch (Exception)
			{
				// Any load or serialization error reports false and leaves the caller's string
				// unchanged.
				return false;
			}

			return false;
		}

		/// <summary>
		/// The base class treats every virtual server as not being a 2007 server; subclasses
		/// override this to detect one.
		/// </summary>
		public virtual bool Is2007VirtualServer(	string sVirtualServer)
		{
			return false;
		}

		/// <summary>
		/// Base hook: restores no item privileges and returns 0.
		/// </summary>
		public virtual int RestorePrivileges(SPListItem item, SP2K3DocServer.XMLUtil.XMLHelper xmlPrivileges)
		{
			return 0; 
		}


		/// <summary>
		/// Base hook: restores no list role assignments and returns 0.
		/// </summary>
		public virtual int RestorePrivileges(SPList list, XmlNodeList assignments)
		{
			return 0; 
		}

        /// <summary>
        /// Base hook: restores no web role assignments and returns 0.
        /// </summary>
        public virtual int RestorePrivileges(SPWeb web, XmlNodeList assignments)
        {
            return 0; 
        }

		/// <summary>
		/// Base hook: leaves the list's force-checkout setting alone and reports success.
		/// </summary>
		protected virtual bool RestoreDocLibForceCheckout(ref SPList list)
		{
			return true;
		}


		/// <summary>
		/// Base hook: changes no navigation settings, leaves all ref arguments untouched and
		/// reports success.
		/// </summary>
		protected virtual bool SetWebNavigationProperties(	ref SPWeb oWeb, 
															ref Hashtable htCachedMetaData, 
															ref string sErrException)
		{
			return true; 
		}

		/// <summary>
		/// Base hook: restores no RSS view properties and returns 0.
		/// </summary>
		protected virtual int RestoreRssViewProperties(	ref SPWeb oWeb,
														Hashtable htCachedMetaData, 
														ref string sErrException)
		{
			return 0; 
        }


        #region DBRestore parsing functions
        /// <summary>
        /// Parsing a single individual row function. 
        /// </summary>
        /// <param name="xmlRow">output for a single table</param>
        /// <param name="tableName"></param>
        /// <param name="attributes">List of all columns in that row</param>
        /// <param name="attributeMap">Map containing column name as key and value as value</param>
        /// <returns></returns>
        public bool getTableNameAndAttributes(string xmlRow, ref string tableName, ref List<string> attributes, ref Hashtable attributeMap)
        {

            // Every node of xmlRow is walked. For each element, tableName is set to the element's
            // name, each attribute name is appended to attributes, and each name and value pair is
            // added to attributeMap. For example, "<AllDocs Id='a' SiteId='b'/>" gives tableName
            // "AllDocs", attributes [Id, SiteId], and a map from Id to a and from SiteId to b.
            try
            {

                XmlTextReader xmlReader = new XmlTextReader(new StringReader(xmlRow));
                xmlReader.XmlResolver = null;
                // Whitespace nodes are dropped, so only elements and their attributes affect the
                // result.
                xmlReader.WhitespaceHandling = WhitespaceHandling.None;
                List<string> xmlReaderValues = new List<string>();
                while (xmlReader.Read())
                {
                    switch (xmlReader.NodeType)
                    {
                        case XmlNodeType.Element: // The node is an element. Table type
                            // When the fragment holds more than one element, the name of the last
                            // element read is the one left in tableName.
                            tableName = xmlReader.Name;

                            while (xmlReader.MoveToNextAttribute()) // Read the attributes.
                            {
                                string attributeName = xmlReader.Name;
                                string attributeValue = xmlReader.Value;
                                // Add the attribute names and values to values list
                                attributes.Add(attributeName);
                                // Hashtable.Add throws on a key that is already present, which
                                // lands in the catch below and returns false. The caller passes a
                                // fresh map for each row, so only a repeated attribute name within
                                // the same fragment triggers this.
                                attributeMap.Add(attributeName, attributeValue);
                            }
                            break;

                        // Text, end-element and attribute nodes are skipped: column values come
                        // only from element attributes, not from element text.
                        case XmlNodeType.Text: //Values in the table
                            break;

                        case XmlNodeType.EndElement: //Element is finished.
                            break;
                        case XmlNodeType.Attribute:
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                // On any parse error the result is false, and tableName, attributes and
                // attributeMap may already hold part of the row.
                string error = e.ToString();
                return false;
            }
            return true;


        }







        /// <summary>
        /// Restores one version by replaying raw backup rows into the content database inside a
        /// transaction named "DDRestore". It returns false with errExceptionMsg set when the
        /// connection or an exception fails. When insertFileVersionEntries fails, it returns false
        /// after a rollback, with errExceptionMsg holding whatever that method set.
        /// </summary>
        private bool RestoreVersionWithDD(ref string errExceptionMsg,
                                          ref SPWeb srcWeb,
                                          SPFolder destFolder,
                                          string sFolderpath, string sFilename, bool fileExists,
                                          byte[] fileData,
                                          Hashtable htCachedMetaData,
                                          ref SPFile newSPFile,
                                          bool isDMModeAndParentTopicArea)
        {

            try
            {
                string UIVersionString = "";
                // The VersionHistoryID key takes precedence when present; otherwise the Version
                // entry is used. If neither key exists, the cast of the missing value leaves
                // UIVersionString null.
                if (htCachedMetaData.ContainsKey("VersionHistoryID")) // VersionHistoryID supports restore of 2010 backups
                {
                    UIVersionString = (string)htCachedMetaData["VersionHistoryID"];
                }
                else
                {
                    UIVersionString = (string)htCachedMetaData["Version"];
                }
                /*code to form serverRelativePaths for both the backup file and new file*/
                string webRelPath = destFolder.ServerRelativeUrl;
                // relFileName is the bare file name; it becomes the leafName that later queries
                // use to find the document.
                string relFileName = sFilename;

                string sqlConnectionName = "";
                // The database name is a fixed literal, and it goes into the first placeholder of
                // every query built during this restore.
                string databaseName = "WSS_Content";
                // These IDs are the GUID strings of the destination site collection, web and list.
                // CanPerformDBRestore compares them case-insensitively against the IDs stored in
                // each backup row, and ReplaceContainerIDs writes them into the rows.
                string siteCollectionId = destFolder.ParentWeb.Site.ID.ToString(), errorMessage = "";
                string webCollectionId = destFolder.ParentWeb.ID.ToString();
                string listId = destFolder.ParentListId.ToString();

                // The leading slash is stripped, so a folder URL "/sites/a/Docs" becomes
                // "sites/a/Docs" before it is passed on as dirName.
                if(webRelPath.StartsWith("/")) // needed for data base call
                {
                    webRelPath = webRelPath.Remove(0, 1);
                }


                // The helper methods also call GetInstance and issue their deletes, lookups and
                // inserts on that object between the BeginTransaction and Commit or RollBack calls
                // made here.
                CSingletonSPSQLConnection g_SPSqlConncetion = CSingletonSPSQLConnection.GetInstance();                

                bool val = g_SPSqlConncetion.Connect(sqlConnectionName, out errorMessage);
                if (!val)
                {
                    errExceptionMsg = errorMessage;
                    return false;
                }

                // This runs before the insert pass, which asks SQLQueries for each column's type
                // when it builds an INSERT statement.
                SQLQueries.loadTableInfo();

                SqlTransaction transaction = g_SPSqlConncetion.BeginTransaction("DDRestore");

                // The web-relative folder path goes in as dirName and the file name as leafName.
                // The destination web ID goes in as webId. These feed the site, list and version
                // checks in CanPerformDBRestore.
                val = insertFileVersionEntries(ref errExceptionMsg, webRelPath, relFileName, webCollectionId, siteCollectionId, listId, UIVersionString, sqlConnectionName, databaseName, fileData);
                if (!val)
                {
                    // Rolling back undoes the deletes and inserts already run for earlier rows,
                    // because a row that fails stops the pass partway through.
                    g_SPSqlConncetion.RollBackTransaction();
                    return false;
                }
                // The commit comes before the release, so the connection is handed back only after
                // the transaction has been closed.
                g_SPSqlConncetion.CommitTransaction();
                g_SPSqlConncetion.releaseSqlConnection();
            }
            catch (Exception e)
            {
                // The full exception text, including the stack trace, is passed back to the
                // caller.
                errExceptionMsg = e.ToString();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Function to delete multiple rows from all 4 tables AllDocs, AllDocStreams, AllDocVersions and AllUserData. 
        /// Documents are matched by dirName, LeafName, SiteId, ListId, UIVersion, Id
        /// </summary>
        /// <param name="errExceptionMsgString">Error message sent in case of failure</param>
        /// <param name="dirName">dirName parameter in the input xml</param>
        /// <param name="leafName">leafName paramater in input xml</param>
        /// <param name="siteId">Current site collection Id</param>
        /// <param name="UIVersionString">UIVersionString to use in place of sUiVersion that is passed in input xml</param>
        /// <param name="sqlServer">SQL server to target</param>
        /// <param name="databaseName">Database name on the SQL server</param>
        /// <param name="fileData">Actual file contents of the input backup xml</param>
        /// <returns></returns>
        public bool deleteFileVersionEntries(ref string errExceptionMsgString,String dirName,string leafName, string webId, 
            string siteId, string listId, string UIVersionString, String sqlServer, string databaseName, byte[] fileData)
        {
            // Builds a single delete from deleteDocumentQuery, appends the query text to the
            // delete log file and then runs it. Single quotes are doubled in dirName and leafName,
            // so a leaf name "it's.docx" goes into the SQL as "it''s.docx".
            try
            {
                string query = SQLQueries.deleteDocumentQuery;
                query = String.Format(query, databaseName, dirName.Replace("'", "''"), leafName.Replace("'", "''"), siteId, listId, UIVersionString);
                // FileMode.Append creates the log file if it is missing and otherwise writes at
                // its end. GetBytes emits no byte-order mark, so successive queries are written
                // back to back with only the separators in their own text.
                System.IO.FileStream file = new System.IO.FileStream(DELETEDOCQUERYFILE, System.IO.FileMode.Append);
                byte[] encodeInfo = new System.Text.UTF8Encoding(true).GetBytes(query);
                file.Write(encodeInfo, 0, encodeInfo.Length);
                file.Close();
                CSingletonSPSQLConnection g_SPSqlConncetion = CSingletonSPSQLConnection.GetInstance();
                DataSet result;
                bool val = g_SPSqlConncetion.runQueryWithResults(query, out result);
                if (!val)
                {
                    // On a failed run, a fixed message is returned in place of any detail from the
                    // connection.
                    errExceptionMsgString = "Failed to Delete existing table entries";
                    return false;
                }
            }
            catch (Exception e)
            {
                errExceptionMsgString = e.ToString();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Function to insert entries into 4 tables in one transaction
        /// </summary>
        /// <param name="errExceptionMsgString"></param>
        /// <param name="dirName"></param>
        /// <param name="leafName"></param>
        /// <param name="webId"></param>
        /// <param name="siteId"></param>
        /// <param name="listId"></param>
        /// <param name="UIVersionString"></param>
        /// <param name="sqlServer"></param>
        /// <param name="databaseName"></param>
        /// <param name="fileData"></param>
        /// <returns></returns>
        public bool insertFileVersionEntries(ref string errExceptionMsgString, String dirName, string leafName, string webId,
            string siteId, string listId, string UIVersionString, String sqlServer, string databaseName, byte[] fileData)
        {


            // queryFile is declared outside the try block so the catch can close it when an
            // exception occurs after the file was opened.
            FileStream queryFile = null;
            try
            {
                // Conversion into string and tokenising. 
                System.Text.Encoding enc = System.Text.Encoding.Unicode;
                // The backup bytes are decoded as UTF-16 little-endian text. Empty fileData gives
                // an empty string, which splits into one empty line that is then skipped, so the
                // method returns true without inserting anything.
                String strContents = enc.GetString(fileData, 0, fileData.Length);
                string strFileContents = strContents;
                string[] allDocsOutput = strFileContents.Split('\n'); // All rows 4 tables in one line.

                // Each INSERT statement is appended here before it runs, so the log also holds the
                // statement that failed, if one does.
                queryFile = new System.IO.FileStream(INSERTDOCQUERYFILE, System.IO.FileMode.Append); // Recording insert query for future debugging

                // Shared Sqlconnection object for all queries
                CSingletonSPSQLConnection g_SPSqlConncetion = CSingletonSPSQLConnection.GetInstance();
                DataSet result;
                    
                // Rows are processed in file order, and each row is checked, deleted and inserted
                // before the next row is read.
                for(int i=0;i < allDocsOutput.Length;i++)
                {
                    string sql = allDocsOutput[i];
                    // Empty lines, such as the one after a trailing newline, carry no rows.
                    if (sql.Length == 0) 
                        continue;

                    // One line can hold several rows; splitQueryOutput cuts the line at each
                    // repeat of its opening token and gives one fragment per row.
                    String[] tableOutputs = splitQueryOutput(sql); // List of tables containing one row each. For eg. alldocs and alldocstream outputs are returned in one query output. Index on \n would be different
                    for (int j = 0; j < tableOutputs.Length; j++)
                    {
                        String tableOutput = tableOutputs[j];

                        // All variables needed. 
                        string tableName = "";
                        List<string> attributes = new List<string>();
                        // A new list and map per row keep the columns of one table row apart from
                        // those of the next.
                        Hashtable attributeMap = new Hashtable();

                        // Parsing the input row.
                        ManagedLogging.EvEventLogger.Instance.DebugLvl(
                            ManagedLogging.EvEventLogger.TRACE_LEVEL_3,
                            ManagedLogging.EvEventLogger.Instance.GetMethodName(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name),
                            "Parsing xml");
                        // When the fragment does not parse, the method stops with false and leaves
                        // errExceptionMsgString unchanged.
                        bool val = getTableNameAndAttributes(tableOutput, ref tableName, ref attributes, ref attributeMap);
                        if (!val)
                        {
                            queryFile.Close();
                            return false;
                        }

                        // A single row that fails the site, list or version check stops the whole
                        // pass. Because of that return, the caller rolls back every row already
                        // inserted.
                        if (!CanPerformDBRestore(attributeMap, databaseName, tableName, webId, siteId, listId, dirName, leafName))
                        {
                            ManagedLogging.EvEventLogger.Instance.DebugLvl(
                            ManagedLogging.EvEventLogger.TRACE_LEVEL_3,
                            ManagedLogging.EvEventLogger.Instance.GetMethodName(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name),
                            "Restore Through OM");

                            queryFile.Close();
                            return false;
                        }

                        // The existing row with the same identifying columns is removed first, so
                        // the INSERT below does not duplicate it. The delete uses the backup row's
                        // own IDs, before they are rewritten.
                        if (!DeleteTableEntries(databaseName, tableName, attributeMap, ref errExceptionMsgString))
                        {
                            ManagedLogging.EvEventLogger.Instance.DebugLvl(
                            ManagedLogging.EvEventLogger.TRACE_LEVEL_3,
                            ManagedLogging.EvEventLogger.Instance.GetMethodName(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name),
                            "DeleteTableEntries failed restore will be done through OM");
                            queryFile.Close();
                            return false;
                        }
                        // After the delete, the site, web and list IDs in the row are overwritten
                        // with the destination's. For example, an upper-case SiteId that passed
                        // the case-insensitive check is replaced by the destination's own text.
                        ReplaceContainerIDs(ref attributeMap, databaseName, tableName, webId, siteId, listId, dirName, leafName);
                        ManagedLogging.EvEventLogger.Instance.DebugLvl(
                            ManagedLogging.EvEventLogger.TRACE_LEVEL_3,
                            ManagedLogging.EvEventLogger.Instance.GetMethodName(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name),
                            "Parsing xml completed");
                        string insertIntoQuery = getInsertIntoQuery(databaseName, tableName, attributes, attributeMap, sql);
                        // Recording the insert
                        byte[] encodeInfo = new System.Text.UTF8Encoding(true).GetBytes(insertIntoQuery);
                        // The statement is logged before it runs, so a failed INSERT still appears
                        // in the log.
                        queryFile.Write(encodeInfo, 0, encodeInfo.Length);
                        val = g_SPSqlConncetion.runQueryWithResults(insertIntoQuery, out result);
                        if (!val)
                        {
                            errExceptionMsgString = "Failed to insert entries.";
                            queryFile.Close();
                            
                            return false;
                        }
                        ManagedLogging.EvEventLogger.Instance.DebugLvl(
                                ManagedLogging.EvEventLogger.TRACE_LEVEL_3,
                                ManagedLogging.EvEventLogger.Instance.GetMethodName(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name),
                                "Successfully completed running insert Query");
                    }
                }
                // On the success path the log file is closed here; each early return closes it
                // just before returning.
                queryFile.Close();
                
            }
            catch (Exception e)
            {
                errExceptionMsgString = e.ToString();
                ManagedLogging.EvEventLogger.Instance.DebugLvl(
                    ManagedLogging.EvEventLogger.TRACE_LEVEL_3,
                    ManagedLogging.EvEventLogger.Instance.GetMethodName(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name),
                    errExceptionMsgString);
                // queryFile is still null when the FileStream constructor itself threw.
                if (queryFile != null)
                    queryFile.Close();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Function to precheck if a given document should be restored in DB mode or through OM. If the version
        /// specified in the Backup xml is not present in the Database for the site/list/document combination,
        /// then returns false
        /// </summary>
        /// <param name="attributeMap"></param>
        /// <param name="databaseName"></param>
        /// <param name="tableName"></param>
        /// <param name="siteId"></param>
        /// <param name="dirName"></param>
        /// <param name="leafName"></param>
        /// <returns></returns>
        public bool CanPerformDBRestore(Hashtable attributeMap, string databaseName, string tableName, string webId, string siteId, string listId, string dirName, string leafName)
        {
            // Table names are compared in lower case, so "AllDocVersions" and "alldocversions"
            // follow the same rule. Tables without a rule here, such as alluserdatajunctions, fall
            // through and are allowed.
            try
            {
                // A version row must carry the destination site ID, and its Id attribute must
                // already exist as a UI version of the document according to IsUIVersionPresent.
                if (tableName.ToLower() == "alldocversions")
                {
                    string InputSiteId = (string)attributeMap["SiteId"];
                    string strUiVersion = (string)attributeMap["Id"];

                    // Both sides are lower-cased first, so GUID strings that differ only in letter
                    // case are treated as equal; a nonzero CompareTo result means a different
                    // site.
                    if (InputSiteId.ToLower().CompareTo(siteId.ToLower()) != 0)
                        return false;

                    return IsUIVersionPresent(strUiVersion, databaseName, webId, siteId, listId, dirName, leafName);
                }

                // A document row must match the destination on all three of web, site and list.
                if (tableName.ToLower() == "alldocs")
                {
                    string InputSiteId = (string)attributeMap["SiteId"];
                    string InputListId = (string)attributeMap["ListId"];
                    string InputWebId = (string)attributeMap["WebId"];

                    if (InputWebId.ToLower().CompareTo(webId.ToLower()) != 0
                        || InputSiteId.ToLower().CompareTo(siteId.ToLower()) != 0
                        || InputListId.ToLower().CompareTo(listId.ToLower()) != 0)
                        return false;
                }
                else if (tableName.ToLower() == "alluserdata")
                {//  Checking the row, whether it belongs to the current site.
                    // A user-data row keeps its site ID in tp_SiteId rather than SiteId, and that
                    // value must match the destination site.
                    string InputSiteId = (string)attributeMap["tp_SiteId"];
                    string InputListId = (string)attributeMap["tp_ListId"];

                    if (InputSiteId.ToLower().CompareTo(siteId.ToLower()) != 0
                        || InputSiteId.ToLower().CompareTo(siteId.ToLower()) != 0)
                        return false;
                }
                else if (tableName.ToLower() == "alldocstreams")
                {
                    // A stream row is checked only against the destination site.
                    string InputSiteId = (string)attributeMap["SiteId"];

                    if (InputSiteId.ToLower().CompareTo(siteId.ToLower()) != 0)
                        return false;
                }

            }
            catch (Exception e)
            {
                // A missing attribute makes the cast yield null, and ToLower then throws
                // NullReferenceException; it lands here, so a row without the expected columns is
                // refused.
                String error = e.ToString();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Function to delete Entries from table where Row Version Match. This is the Extension point.
        /// </summary>
        /// <param name="databaseName"></param>
        /// <param name="tableName"></param>
        /// <param name="attributeMap"></param>
        /// <param name="errExceptionMsg"></param>
        /// <returns></returns>
        public bool DeleteTableEntries(string databaseName, string tableName, Hashtable attributeMap, ref string errExceptionMsg)
        {
            // Each branch picks the columns that identify a row in that table and fills the
            // matching SQLQueries delete format; the database name is always argument {0}. val
            // starts true but is replaced by the result of running the query.
            bool val = true;
            try
            {
                CSingletonSPSQLConnection g_SPSqlConncetion = CSingletonSPSQLConnection.GetInstance();
                DataSet result;
                string query = "";

                string dirName, leafName, siteId, listId, uiVersion, id, level, rowOrdinal, version;


                #region Version rows deletion
                // Version rows are identified by Id, SiteId and Version.
                if ((tableName.ToLower() == "alldocversions"))
                {
                    id = (string)attributeMap["Id"];
                    siteId = (string)attributeMap["SiteId"];
                    version = (string)attributeMap["Version"];
                    query = String.Format(SP2K3DocServer.SQLQueries.deleteAllDocVersionsQuery,
                                          databaseName,
                                          id,
                                          siteId,
                                          version);
                    
                }
                    #endregion

                #region AllUserData queries. Cases where version is not being extracted from the user data table
                else if (tableName.ToLower() == "alluserdata") // Making Sure that metadata is not written from a different machines happens for alluserdata
                {// because the Id, siteId, and uiVersion for user Data are in the fields specified below. Others are duplicated in doclib table or = values

                    // Checking the row, whether it belongs to the current site.
                    id = (string)attributeMap["tp_ID"];
                    // User-data rows store their keys in tp_-prefixed columns, and
                    // tp_CalculatedVersion stands in for the version.
                    siteId = (string)attributeMap["tp_SiteId"];
                    listId = (string)attributeMap["tp_ListId"];
                    rowOrdinal = (string)attributeMap["tp_RowOrdinal"];
                    level = (string)attributeMap["tp_Level"];
                    version = (string)attributeMap["tp_CalculatedVersion"];

                    query = String.Format(SP2K3DocServer.SQLQueries.deleteAllUserDataQuery,
                      databaseName,
                      id,
                      listId,
                      siteId,
                      rowOrdinal,
                      level,
                      version);
                }

                else if (tableName.ToLower() == "alluserdatajunctions")
                {
                    // Junction rows are identified by id, site, folder, leaf name, level, UI
                    // version and calculated version, and quotes in the folder and leaf names are
                    // doubled. A missing tp_DirName or tp_LeafName makes Replace throw, which is
                    // caught below.
                    id = (string)attributeMap["tp_Id"];
                    siteId = (string)attributeMap["tp_SiteId"];
                    dirName = (string)attributeMap["tp_DirName"];
                    leafName = (string)attributeMap["tp_LeafName"];
                    level = (string)attributeMap["tp_Level"];
                    uiVersion = (string)attributeMap["tp_UIVersion"];
                    version = (string)attributeMap["tp_CalculatedVersion"];

                    query = String.Format(SP2K3DocServer.SQLQueries.deleteAllUserDataJunctionsQuery,
                      databaseName,
                      id,
                      siteId,
                      dirName.Replace("'", "''"),
                      leafName.Replace("'", "''"),
                      level,
                      uiVersion,
                      version);


                }
                #endregion


                #region AllDocStreams and AllDocs queries. Cases when we can select version from the table. Version, level, formTemplateName,
                else if (tableName.ToLower() == "alldocs")
                {
                    // Checking make sure the metadata is not from other machines
                    dirName = (string)attributeMap["DirName"];
                    // Document rows are identified by folder, leaf name, site, list,
                    // UIVersionString, Id and Level, with quotes doubled in the folder and leaf
                    // names.
                    leafName = (string)attributeMap["LeafName"];
                    siteId = (string)attributeMap["SiteId"];
                    listId = (string)attributeMap["ListId"];
                    uiVersion = (string)attributeMap["UIVersionString"];
                    id = (string)attributeMap["Id"];
                    level = (string)attributeMap["Level"];
                    query = String.Format(SP2K3DocServer.SQLQueries.deleteAllDocsQuery,
                      databaseName,
                      dirName.Replace("'", "''"),
                      leafName.Replace("'", "''"),
                      siteId,
                      listId,
                      uiVersion,
                      id,
                      level);
                }
                else if (tableName.ToLower() == "alldocstreams")
                {
                    // Stream rows are identified by Id, SiteId and Level.
                    id = (string)attributeMap["Id"];
                    siteId = (string)attributeMap["SiteId"];
                    level = (string)attributeMap["Level"];

                    query = String.Format(SP2K3DocServer.SQLQueries.deleteAllDocStreamsQuery,
                      databaseName,
                      id,
                      siteId,
                      level);
                }
                #endregion

                // A missing attribute passed straight to String.Format is written as empty text,
                // because Format treats null arguments as empty.
                val = g_SPSqlConncetion.runQueryWithResults(query, out result);
                if (!val)
                {
                    ManagedLogging.EvEventLogger.Instance.DebugLvl(
                        ManagedLogging.EvEventLogger.TRACE_LEVEL_3,
                        ManagedLogging.EvEventLogger.Instance.GetMethodName(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name),
                        "Failed to delete entries " + query);
                    // On a failed run the query is written to the debug log, but errExceptionMsg
                    // is left unchanged.
                    return false;
                }
            }
            catch (Exception e)
            {
                // Only the exception message is returned here, without the stack trace that other
                // methods in this class include.
                errExceptionMsg = e.Message;
                return false;
            }
            return val;
        }
        
        /// <summary>
        /// Function to delete Entries from table where Row Version Match
        /// </summary>
        /// <param name="databaseName"></param>
        /// <param name="tableName"></param>
        /// <param name="attributeMap"></param>
        /// <param name="errExceptionMsg"></param>
        /// <returns></returns>
        public bool deleteTableEntries(string databaseName, string tableName, Hashtable attributeMap, ref string errExceptionMsg)
        {
            // A narrower delete that handles only alldocs and alldocstreams, using the same
            // identifying columns and formats as DeleteTableEntries. For any other table it runs
            // nothing and returns true.
            bool val = true;
            try
            {
                CSingletonSPSQLConnection g_SPSqlConncetion = CSingletonSPSQLConnection.GetInstance();
                DataSet result;

                
                if ((tableName.ToLower() == "alldocs"))
                {
                    // Checking make sure the metadata is not from other machines
                    string dirName = (string)attributeMap["DirName"];
                    string leafName = (string)attributeMap["LeafName"];
                    string siteId = (string)attributeMap["SiteId"];
                    string listId = (string)attributeMap["ListId"];
                    string uiVersion = (string)attributeMap["UIVersionString"];
                    string id = (string)attributeMap["Id"];
                    string level = (string)attributeMap["Level"];
                    string query = String.Format(SP2K3DocServer.SQLQueries.deleteAllDocsQuery,
                                                    databaseName,
                                                    dirName.Replace("'", "''"),
                                                    leafName.Replace("'", "''"),
                                                    siteId,
                                                    listId,
                                                    uiVersion,
                                                    id,
                                                    level);
                    val = g_SPSqlConncetion.runQueryWithResults(query, out result);
                    if (!val)
                    {
                        ManagedLogging.EvEventLogger.Instance.DebugLvl(
                            ManagedLogging.EvEventLogger.TRACE_LEVEL_3,
                            ManagedLogging.EvEventLogger.Instance.GetMethodName(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name),
                            "Failed to delete entries from Alldocs table" + query);
                        return false;
                    }
                }
                else if (tableName.ToLower() == "alldocstreams")
                {
                    string id = (string)attributeMap["Id"];
                    string level = (string)attributeMap["Level"];
                    string query = String.Format(SP2K3DocServer.SQLQueries.deleteAllDocStreamsQuery, databaseName,
                                                                                                      id,
                                                                                                      (string)attributeMap["SiteId"],
                                                                                                      level);
                    val = g_SPSqlConncetion.runQueryWithResults(query, out result);
                    if (!val)
                    {
                        ManagedLogging.EvEventLogger.Instance.DebugLvl(
                            ManagedLogging.EvEventLogger.TRACE_LEVEL_3,
                            ManagedLogging.EvEventLogger.Instance.GetMethodName(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name),
                            "Failed to delete entries from Alldocs table");
                        return false;
                    }
                }

            }
            catch (Exception e)
            {
                errExceptionMsg = e.Message;
                return false;
            }
            return val;
        }


        /// <summary>
        /// Runs getUIVersionIDQuery for the document given by folder, leaf name, web, site and
        /// list, and copies the first column of the first row into Id. It returns false, leaving Id
        /// unchanged, when the query fails or returns no rows.
        /// </summary>
        public bool GetUIVersionID(ref string Id, string databaseName, string webId, string siteId, string listId, string dirName, string leafName)
        {
            CSingletonSPSQLConnection g_SPSqlConncetion = CSingletonSPSQLConnection.GetInstance();
            string queryString = String.Format(SP2K3DocServer.SQLQueries.getUIVersionIDQuery,
                                               databaseName,
                                               dirName.Replace("'", "''"),
                                               leafName.Replace("'", "''"),
                                               webId,
                                               siteId,
                                               listId);

            DataSet result;
            string query = queryString;
            bool val;
            val = g_SPSqlConncetion.runQueryWithResults(query, out result);
            if (!val)
            {
                ManagedLogging.EvEventLogger.Instance.DebugLvl(
                    ManagedLogging.EvEventLogger.TRACE_LEVEL_3,
                    ManagedLogging.EvEventLogger.Instance.GetMethodName(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name),
                    "Failed to run query " + query);

                return false;
            }
            ManagedLogging.EvEventLogger.Instance.DebugLvl(
                        ManagedLogging.EvEventLogger.TRACE_LEVEL_3,
                        ManagedLogging.EvEventLogger.Instance.GetMethodName(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name),
                        query);

            // The first table of the result is read directly, so the query is expected to return
            // at least one result set.
            if (result.Tables[0].Rows.Count == 0)
            {
                ManagedLogging.EvEventLogger.Instance.DebugLvl(
                        ManagedLogging.EvEventLogger.TRACE_LEVEL_3,
                        ManagedLogging.EvEventLogger.Instance.GetMethodName(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name),
                        "Return GUI Version ID false");
                return false;
            }
            // Only the first row is used; a DBNull value in that cell becomes an empty string
            // through ToString.
            Id = result.Tables[0].Rows[0][0].ToString();
            ManagedLogging.EvEventLogger.Instance.DebugLvl(
                        ManagedLogging.EvEventLogger.TRACE_LEVEL_3,
                        ManagedLogging.EvEventLogger.Instance.GetMethodName(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name),
                        Id);

            return true;
        }
        
        /// <summary>
        /// Looks up the given UI version Id for the document given by folder, leaf name, web, site
        /// and list. It returns true when the query yields at least one row and false when the
        /// query fails or finds nothing.
        /// </summary>
        public bool IsUIVersionPresent(string Id, string databaseName, string webId, string siteId, string listId, string dirName, string leafName)
        {
            CSingletonSPSQLConnection g_SPSqlConncetion = CSingletonSPSQLConnection.GetInstance();
            // Id goes into placeholder {3}, between the leaf name and the web ID, so the query
            // filters on that version as well as on the document.
            string queryString = String.Format(SP2K3DocServer.SQLQueries.UIVersionIDQuery,
                                               databaseName,
                                               dirName.Replace("'", "''"),
                                               leafName.Replace("'", "''"),
                                               Id,
                                               webId,
                                               siteId,
                                               listId);
            DataSet result;
            string query = queryString;
            bool val;
            val = g_SPSqlConncetion.runQueryWithResults(query, out result);
            if (!val)
            {
                ManagedLogging.EvEventLogger.Instance.DebugLvl(
                    ManagedLogging.EvEventLogger.TRACE_LEVEL_3,
                    ManagedLogging.EvEventLogger.Instance.GetMethodName(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name),
                    "Failed to run query " + query);

                return false;
            }
            ManagedLogging.EvEventLogger.Instance.DebugLvl(
                        ManagedLogging.EvEventLogger.TRACE_LEVEL_3,
                        ManagedLogging.EvEventLogger.Instance.GetMethodName(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name),
                        query);

            if (result.Tables[0].Rows.Count == 0)
            {
                ManagedLogging.EvEventLogger.Instance.DebugLvl(
                        ManagedLogging.EvEventLogger.TRACE_LEVEL_3,
                        ManagedLogging.EvEventLogger.Instance.GetMethodName(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name),
                        "Return GUI Version ID false");
                return false;
            }
            Id = result.Tables[0].Rows[0][0].ToString();
            ManagedLogging.EvEventLogger.Instance.DebugLvl(
                        ManagedLogging.EvEventLogger.TRACE_LEVEL_3,
                        ManagedLogging.EvEventLogger.Instance.GetMethodName(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name),
                        Id);

            return true;
        }



        /// <summary>
        /// Overwrites only the container ID keys that the row already holds, for both plain and
        /// tp_-prefixed column names; it never adds a key and always returns true. For example, a
        /// user-data row with tp_SiteId and tp_ListId gets the destination site and list, and no
        /// WebId is added.
        /// </summary>
        public bool ReplaceContainerIDs(ref Hashtable attributeMap, string databaseName, string tableName,
            string webId, string siteId, string listId, string dirName, string leafName)
        {
            if (attributeMap.ContainsKey("WebId"))
            {
                attributeMap["WebId"] = webId;
            }
            if (attributeMap.ContainsKey("SiteId"))
            {
                attributeMap["SiteId"] = siteId;
            }
            if (attributeMap.ContainsKey("tp_SiteId"))
            {
                attributeMap["tp_SiteId"] = siteId;
            }
            if (attributeMap.ContainsKey("ListId"))
            {
                attributeMap["ListId"] = listId;
            }
            if (attributeMap.ContainsKey("tp_ListId"))
            {
                attributeMap["tp_ListId"] = listId;
            }
            return true;
        }


        /// <summary>
        /// Function to remove row which is not updated to db.
        /// </summary>
        /// <param name="output"></param>
        /// <returns></returns>
        public string[] splitQueryOutput(string output)
        {
            // The text before the first space is the split token. The line is cut at every
            // occurrence of that token, and the token plus a space is put back in front of each
            // piece. For example, "<AllDocs a='1'/><AllDocs b='2'/>" gives "<AllDocs  a='1'/>" and
            // "<AllDocs  b='2'/>"; the doubled space is ignored by XML parsing.
            List<string> array = new List<string>();
            int index = output.IndexOf(' ');
            // A line without any space gives an index of -1, and Substring throws
            // ArgumentOutOfRangeException, which the caller's catch turns into false.
            string removeQuery = output.Substring(0, index);
            string[] lineArray = new string[] { removeQuery };
            string[] tempArray = output.Split(lineArray, StringSplitOptions.RemoveEmptyEntries);

            for (int i = 0; i < tempArray.Length; i++)
            {
                array.Add(removeQuery + " " + tempArray[i]);
            }
            return array.ToArray();

        }

        /// <summary>
        /// Function to control the order in which insert values should be in 
        /// </summary>
        /// <param name="databaseName"></param>
        /// <param name="tableName"></param>
        /// <param name="attributes"></param>
        /// <param name="attributesMap"></param>
        /// <param name="row"></param>
        /// <returns></returns>
        public string getInsertIntoQuery(string databaseName,
                                         string tableName,
                                         List<string> attributes,
                                         Hashtable attributesMap,
                                         string row)
        {
            // Produces a USE line for the database, followed by "Insert into <table> ( columns )
            // Values ( values )". Columns appear in the order their attributes appeared in the
            // row, so the names and values line up. For example, attributes [Id, SiteId] give
            // "Insert into AllDocs ( Id, SiteId ) Values ( v1, v2 )".
            StringBuilder sql = new StringBuilder();
            StringBuilder values = new StringBuilder();
            StringBuilder columnNames = new StringBuilder();
            sql.AppendLine();
            // The database name is wrapped in square brackets, as SQL Server requires for an
            // identifier.
            sql.Append("USE [" + databaseName + "]");
            sql.AppendLine();
            sql.AppendLine();
            sql.Append("Insert into " + tableName + " ( ");

            int i = 0;
            while (i < attributes.Count)
            {
                string attributeType = attributes[i];
                string attributeValue = (string)attributesMap[attributeType];
                // The column type is looked up by column name and table, and getColumnValue then
                // formats the raw attribute text as a SQL literal for that type.
                string columnType = SP2K3DocServer.SQLQueries.getColumnType(attributes[i], tableName);
                string columnValue = SP2K3DocServer.SQLQueries.getColumnValue(attributeValue, columnType);

                // A column with no known type contributes neither a name nor a value, so the two
                // lists stay aligned.
                if (columnType.Length == 0) // Guarding for columns ignored like EditorWorkFlowState in older SharePoint
                {
                    i++;
                    continue;
                }

                columnNames.Append(attributeType);
                columnNames.Append(", ");
                values.Append(columnValue);
                values.Append(", ");
                sql.Append(attributeType);
                sql.Append(", ");

                i++;
            }

            // This trims the trailing ", " left by the loop. At least one column must be kept:
            // with none, values is empty and Remove with a start of -2 throws, which the caller's
            // catch turns into false.
            sql.Remove(sql.ToString().Length - 2, 2);
            columnNames.Remove(columnNames.ToString().Length - 2, 2);
            values.Remove(values.ToString().Length - 2, 2);
            sql.Append(" ) ");
            sql.AppendLine();
            sql.Append("Values ( " + values.ToString() + " )");
            sql.AppendLine();
            sql.AppendLine();

            return sql.ToString();
        }
        #endregion


        /// <summary>
        /// Base hook: reports success and leaves every ref argument as the caller set it.
        /// </summary>
        protected virtual bool GetAuthenticationMode(		ref System.Web.Configuration.AuthenticationMode authenticationMode,
															ref bool allowAnonymous,
															ref bool useBasicAuth,
															ref bool useIntegratedWindowsAuth,
														    ref string errExceptionMsg)
		{
			return true; 
		}

		/// <summary>
		/// The wait value is kept in iWaitForXmlModification for other members of this class to
		/// read.
		/// </summary>
		public void SetXMLModificationValue( int dwWaitForXmlModification )
		{
			iWaitForXmlModification = dwWaitForXmlModification;
		}
		/// <summary>
		/// Base hook: changes none of the item's system properties and leaves sErrException
		/// untouched.
		/// </summary>
		protected virtual void UpdateItemSystemProperties(	ref SPListItem item,
															int nModifiedUserId,
															int nCreatedUserId,
															System.DateTime dModified,
															System.DateTime dCreated,
															ref string sErrException )
		{
		}

		/// <summary>
		/// Base hook: leaves the item unchanged.
		/// </summary>
		protected virtual void UpdateItemProperty(ref SPListItem item)
		{
		}
		
        /// <summary>
        /// The property reads and writes m_sStubFileContents directly, with no checks, so null is
        /// stored as given.
        /// </summary>
        public string StubFileContents
        {
            get
            {
                return m_sStubFileContents;
            }
            set
            {
                m_sStubFileContents = value;
            }
        }

        /// <summary>
        /// Converts a backed-up time string. When bToLocalTime is false, the parsed value is
        /// treated as this machine's local time, shifted to UTC and then to the destination web's
        /// regional time zone. When it is true, ToLocalTime is applied; a value parsed without an
        /// offset has Unspecified kind and is therefore treated as UTC. Null input, parse failure
        /// or any exception yields the current local time.
        /// </summary>
        protected virtual System.DateTime GetDateTime(string sInDateTime, bool bToLocalTime)
        {
            // DateTime.Now already has Local kind, so ToLocalTime leaves this default unchanged.
            DateTime dt = System.DateTime.Now.ToLocalTime();            
            try
            {
                // The time zone is read from m_otherList's web before the null check, so a missing
                // list throws even for null input and the catch returns the current time.
                SPRegionalSettings regionSettings = m_otherList.ParentWeb.RegionalSettings;
                SPTimeZone timeZone = regionSettings.TimeZone;
                if (sInDateTime != null)
                {
                    if (DateTime.TryParse(sInDateTime, out dt))
                    {
                        // backup local time is stored in backup - convert to utc and then restore to destination server local time
                        // if result is convered back to local time different servers in different timezones will have different local times stored in system properties
                        // default argument to this function uses local time for marking item version (updated time incremented on save) 
                        if (!bToLocalTime)
                        {
                            // For example, 10:00 parsed on a machine at UTC+2 becomes 08:00 UTC,
                            // and a web whose regional time zone is UTC-5 then gives 03:00.
                            dt = dt.ToUniversalTime();
                            dt = timeZone.UTCToLocalTime(dt);
                        }
                        else
                            dt = dt.ToLocalTime();

                    }
                    else
                    {
                        dt = System.DateTime.Now.ToLocalTime();
                        ManagedLogging.EvEventLogger.Instance.DebugLvl(
                            ManagedLogging.EvEventLogger.TRACE_LEVEL_3,
                            ManagedLogging.EvEventLogger.Instance.GetMethodName(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name),
                            "Failed to parse input dateTime {0}", sInDateTime);
                    }
                }
                
            }
            catch (Exception e)
            {
                ManagedLogging.EvEventLogger.Instance.DebugLvl(
                    ManagedLogging.EvEventLogger.TRACE_LEVEL_3,
                    ManagedLogging.EvEventLogger.Instance.GetMethodName(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name),
                    "Could not convert {0} to dateTime with exception {1}", sInDateTime, e.ToString());
                dt = System.DateTime.Now.ToLocalTime();
            }

            return dt;
        }

        /// <summary>
        /// Base hook: checks nothing and changes nothing on the list.
        /// </summary>
        protected virtual void VerifyIfFieldExists(ref SPList list, string strInternalName, string strDisplayName)
        {
        }
	}
}
