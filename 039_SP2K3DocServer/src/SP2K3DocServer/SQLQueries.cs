/*
 * Holds SQL text templates and helpers for copying, listing and removing SharePoint
 * content-database rows for one document, and for the workflows of a list. The backup query
 * returns the matching rows of AllDocs, AllUserData, AllDocVersions, AllUserDataJunctions and
 * AllDocStreams as FOR XML AUTO output, with binary columns in base64; the lookup and per-table
 * delete queries filter on the same key columns. To turn a stored column value back into SQL text,
 * loadTableInfo first fills static column-to-type tables, getColumnType looks up a column's type,
 * and getColumnValue formats the value for that type by decoding HTML entities and doubling
 * quotes. GetXMLOutput writes a DataSet's first table as elements with HTML-encoded values, the
 * form that getColumnValue's decoding expects.
 */
using System;
using System.Collections;
using System.Data;
using Microsoft.SharePoint.Utilities;
using System.Text;


namespace SP2K3DocServer
{
	/// <summary>
	/// Every member is static. In each template that begins with USE [{0}], placeholder {0} is the
	/// database name. The other placeholders are numbered per template, so each template's argument
	/// order has to be checked on its own. The two conversion templates at the end have no USE
	/// line, and their {0} means something else.
	/// </summary>
	public class SQLQueries
	{
		/// <summary>
		/// There is nothing to set up here: the SQL templates are static strings, and the
		/// column-type tables are filled by the load methods, not by construction.
		/// </summary>
		public SQLQueries()
		{
		}

		/// <summary>
		/// Doubles every single quote so the text can sit inside a SQL string literal, for example
		/// O'Brien becomes O''Brien. A null argument throws on the first IndexOf call, which is why
		/// getDecodedLiteralText screens out null and empty values before calling this.
		/// </summary>
		public static string getEscapedString(string row)
		{
			string retStr = row;
			int index = 0;
			string toSearchWith = "'";
			while ((index = retStr.IndexOf(toSearchWith, index)) != retStr.Length)
			{
				// IndexOf returns -1 once no quote is left at or after index, and that ends the
				// scan with the escaped text complete.
				if (index == -1)
					break;
				// Puts a second quote in front of the one just found; the found quote moves to
				// index + 1.
				retStr = retStr.Insert(index, "'");
				// Skips past both quotes. Restarting at index + 1 would find the original quote
				// again and never end. Trace for a'b': the hit at 1 gives a''b', the search from 3
				// finds 4 and gives a''b'', and the search from 6 returns -1.
				index = index + 2;
			}

			return retStr;
		}

		/// <summary>
		/// Backup template. Placeholders are {1} DirName, {2} LeafName, {3} WebId, {4} SiteId, {5}
		/// ListId and {6} UIVersionString, all placed inside quoted literals, so quotes in them
		/// must be doubled first. Each table's rows with DeleteTransactionId equal to the empty
		/// binary 0x are captured into an XML variable with FOR XML AUTO, BINARY BASE64. The final
		/// SELECT returns one row of five XML columns, ordered AllDocVersions, AllUserData,
		/// AllUserDataJunctions, AllDocs, AllDocStreams. That order differs from the order they are
		/// built. A column is NULL when its table had no matching rows.
		/// </summary>
		public static string backupDocumentQuery = "USE [{0}]\n"+
                                                "DECLARE @tp_webId uniqueidentifier\n"+
                                                "DECLARE @tp_SiteId uniqueidentifier\n"+
                                                "DECLARE @tp_ListId uniqueidentifier\n"+
                                                "DECLARE @tp_DirName nvarchar(256)\n"+
                                                "DECLARE @tp_LeafName nvarchar(128)\n"+
                                                "DECLARE @tp_UIVersionString nvarchar(128)\n"+
                                                "DECLARE @allUserDataOutput XML\n"+
                                                "DECLARE @AllDocsOutput XML\n"+
                                                "DECLARE @AllDocVersionsOutput XML\n"+
                                                "DECLARE @AllUserDataJunctionsOutput XML\n"+
                                                "DECLARE @AllDocStreamsOutput XML\n"+
                                                "\n"+	
                                                "set @tp_DirName= N'{1}'\n"+
                                                "set @tp_LeafName=N'{2}'\n"+
                                                "SET @tp_webId = '{3}'\n"+
                                                "SET @tp_SiteId = '{4}'\n"+
                                                "SET @tp_ListId = '{5}'\n"+
                                                "set @tp_UIVersionString= N'{6}'\n"+
                                                "\n"+		
                                                "set @allUserDataOutput = (select * FROM AllUserData WHERE tp_DeleteTransactionId = 0x and tp_DirName = @tp_DirName AND tp_LeafName = @tp_LeafName and tp_ListId = @tp_ListId and tp_SiteId = @tp_SiteId  and tp_UIVersionString = @tp_UIVersionString FOR XML AUTO, BINARY BASE64)\n"+
                                                "set @AllDocsOutput = (select * FROM AllDocs WHERE DeleteTransactionId = 0x and SiteId = @tp_SiteId and DirName = @tp_DirName AND LeafName = @tp_LeafName and UIVersionString = @tp_UIVersionString and WebId = @tp_webId FOR XML AUTO, BINARY BASE64)\n"+
                                                "set @AllDocVersionsOutput = (select alldocversions.* from\n" +
                                                "alldocversions, AllUserData\n" +
                                                "where AllDocVersions.ID in\n" +
                                                "(\n" +
                                                "select ID from ALLDocs\n" +
                                                "where\n" +
                                                "DeleteTransactionId = 0x and\n" +
                                                "DirName = @tp_DirName and\n" +
                                                "LeafName = @tp_LeafName and\n" +
                                                "WebId = @tp_webId and\n" +
                                                "SiteId = @tp_SiteId and\n" +
                                                "ListId = @tp_ListId\n" +
                                                ") and\n" +
                                                "AllUserData.tp_Siteid = alldocversions.siteId and\n" +
                                                "AllDocVersions.Level = AllUserData.tp_Level and\n" +
                                                "AllUserData.tp_UIVersion = alldocversions.Version and\n" +
                                                "AllUserData.tp_DirName = @tp_DirName AND\n" +
                                                "AllUserData.tp_DeleteTransactionId = AllDocVersions.DeleteTransactionId AND\n" +
                                                "AllDocVersions.DeleteTransactionId = 0x AND\n" +
                                                "AllUserData.tp_LeafName = @tp_LeafName AND\n" +
                                                "AllUserData.tp_UIVersionString = @tp_UIVersionString AND\n" +
                                                "AllUserData.tp_ListId = @tp_ListId AND\n" +
                                                "AllUserData.tp_SiteId = @tp_SiteId FOR XML AUTO, BINARY BASE64)\n" +
                                                "\n" +
                                                "set @AllUserDataJunctionsOutput = (select AllUserDataJunctions.* from\n" +
                                                "AllUserDataJunctions, AllUserData\n" +
                                                "where\n" +
                                                "AllUserData.tp_Siteid = AllUserDataJunctions.tp_SiteId and\n" +
                                                "AllUserData.tp_Level = AllUserDataJunctions.tp_Level and\n" +
                                                "AllUserData.tp_UIVersion = AllUserDataJunctions.tp_UIVersion and\n" +
                                                "AllUserData.tp_DirName = AllUserDataJunctions.tp_DirName AND\n" +
                                                "AllUserData.tp_LeafName = AllUserDataJunctions.tp_LeafName AND\n" +
                                                "AllUserData.tp_DeleteTransactionId = AllUserDataJunctions.tp_DeleteTransactionId AND\n" +
                                                "AllUserData.tp_DirName = @tp_DirName AND\n" +
                                                "AllUserDataJunctions.tp_DeleteTransactionId = 0x AND\n" +
                                                "AllUserData.tp_LeafName = @tp_LeafName AND\n" +
                                                "AllUserData.tp_UIVersionString = @tp_UIVersionString AND\n" +
                                                "AllUserData.tp_SiteId = @tp_SiteId FOR XML AUTO, BINARY BASE64)\n" +
                                                "\n" +
                                                "set @AllDocStreamsOutput = (select AllDocStreams.* from\n"+
                                                "AllDocStreams, AllDocs\n"+
                                                "where\n"+
                                                "AllDocStreams.DeleteTransactionId = 0x and\n"+
                                                "AllDocs.siteid = AllDocStreams.siteId and\n"+
                                                "AllDocs.Id = AllDocStreams.id and\n"+
                                                "AllDocs.Level = AllDocStreams.Level and\n"+
                                                "AllDocs.ParentId = AllDocStreams.ParentId and\n"+
                                                "AllDocs.DirName = @tp_DirName AND\n"+
                                                "AllDocs.LeafName = @tp_LeafName AND\n"+
                                                "AllDocs.WebId = @tp_webId AND\n"+
                                                "AllDocs.UIVersionString = @tp_UIVersionString AND\n"+
                                                "AllDocs.siteId = @tp_SiteId FOR XML AUTO, BINARY BASE64)\n" +
                                                "Select @AllDocVersionsOutput, @allUserDataOutput, @AllUserDataJunctionsOutput, @AllDocsOutput, @AllDocStreamsOutput\n";

		/// <summary>
		/// Whole-document delete with {1} DirName, {2} LeafName, {3} SiteId, {4} ListId and {5}
		/// UIVersionString; it has no WebId placeholder. The RecycleBin, AllDocStreams and
		/// AllDocVersions deletes find their rows by joining to AllDocs or AllUserData, so they
		/// must run before the AllDocs and AllUserData deletes. In the reverse order those joins
		/// would find nothing and the dependent rows would remain. Of the five deletes, only the
		/// AllDocs delete is limited to DeleteTransactionId = 0x.
		/// </summary>
		public static string deleteDocumentQuery = "USE [{0}]\n"+
												"DECLARE @tp_SiteId uniqueidentifier\n"+
												"DECLARE @tp_ListId uniqueidentifier\n"+
												"DECLARE @tp_UIVersion INT\n"+
												"DECLARE @tp_DirName nvarchar(256)\n"+
												"DECLARE @tp_LeafName nvarchar(128)\n"+
												"DECLARE @tp_Version INT\n"+
												"DECLARE @tp_Level INT\n"+
												"DECLARE @tp_UIVersionString nvarchar(128)\n"+
												"\n"+
												"set @tp_DirName= N'{1}'\n"+
												"set @tp_LeafName=N'{2}'\n"+
												"SET @tp_SiteId = '{3}'\n"+
												"SET @tp_ListId = '{4}'\n"+
												"set @tp_UIVersionString= N'{5}'\n"+
												"\n"+
												"Delete RecycleBin\n"+
												"FROM RecycleBin, AllDocs\n"+
												"WHERE\n"+
												"RecycleBin.WebId = AllDocs.WebId AND \n"+
												"RecycleBin.DocId = AllDocs.Id AND\n"+
												"RecycleBin.SiteId = AllDocs.SiteId AND\n"+
												"RecycleBin.ListId = AllDocs.ListId AND\n"+
												"RecycleBin.DirName = AllDocs.DirName AND\n"+
												"RecycleBin.LeafName = AllDocs.LeafName AND\n"+
												"RecycleBin.DocVersionId = AllDocs.Version AND\n"+
												"RecycleBin.SiteId = @tp_SiteId AND\n"+
												"RecycleBin.DirName = @tp_DirName AND\n"+
												"RecycleBin.LeafName = @tp_LeafName AND\n"+
												"AllDocs.UIVersionString = @tp_UIVersionString\n"+
												"\n"+
												"Delete AllDocStreams\n"+
												"FROM AllDocStreams, AllDocs\n"+
												"WHERE\n"+
												"AllDocStreams.Id = AllDocs.Id AND\n"+
												"AllDocStreams.SiteId = AllDocs.SiteId AND\n"+
												"AllDocs.Level = AllDocStreams.Level AND\n"+
												"AllDocStreams.SiteId = @tp_SiteId AND\n"+
												"AllDocStreams.ParentId = AllDocs.ParentId AND\n"+
												"AllDocs.DirName = @tp_DirName AND\n"+
												"AllDocs.LeafName = @tp_LeafName AND\n"+
												"AllDocs.UIVersionString = @tp_UIVersionString\n"+
												"\n"+
												"Delete AllDocVersions\n"+
                                                "from \n"+
                                                "AllDocVersions, AllUserData\n" +
                                                "where\n"+
                                                "AllDocVersions.ID in\n"+
                                                "(\n"+
                                                "select ID from ALLDocs\n"+
                                                "where\n"+
                                                "DirName = @tp_DirName and\n"+
                                                "LeafName = @tp_LeafName and\n"+
                                                "SiteId = @tp_SiteId and\n"+
                                                "ListId = @tp_ListId\n"+
                                                ") and\n"+
												"AllUserData.tp_DirName = @tp_DirName AND\n" +
                                                "AllUserData.tp_LeafName = @tp_LeafName AND\n" +
                                                "AllUserData.tp_SiteId = @tp_SiteId and\n"+
                                                "AllUserData.tp_ListId = @tp_ListId and\n"+
                                                "AllDocVersions.Version = AllUserData.tp_UIVersion and\n" +
                                                "AllUserData.tp_UIVersionString = @tp_UIVersionString\n" +
						"\n"+
                                                "Delete from AllDocs\n"+
                                                "where\n"+
                                                "SiteId = @tp_SiteId AND\n"+
                                                "DirName = @tp_DirName AND\n"+
                                                "LeafName = @tp_LeafName AND\n"+
												"ListId = @tp_ListId AND\n"+
                                                "DeleteTransactionId = 0x AND\n"+
												"UIVersionString = @tp_UIVersionString\n"+
												"\n"+
                                                "Delete from AllUserData\n"+
                                                "where\n"+
                                                "tp_SiteId = @tp_SiteId AND \n" +
                                                "tp_ListId = @tp_ListId AND\n"+
                                                "tp_DirName = @tp_DirName AND\n"+
                                                "tp_LeafName = @tp_LeafName AND\n"+
                                                "tp_UIVersionString = @tp_UIVersionString\n";

		/// <summary>
		/// Placeholders are {1} DirName, {2} LeafName, {3} WebId, {4} SiteId and {5} ListId.
		/// Returns at most one row, holding Id, parentId and scopeId of the document's AllDocs row
		/// that has IsCurrentVersion = 1 and DeleteTransactionId = 0x. It returns no row when the
		/// path, web, site and list match nothing.
		/// </summary>
		public static string getUIVersionIDQuery = "USE [{0}]\n"+
												"DECLARE @tp_WebId uniqueidentifier\n"+
												"DECLARE @tp_SiteId uniqueidentifier\n"+
												"DECLARE @tp_ListId uniqueidentifier\n"+
												"DECLARE @Id uniqueidentifier\n"+
												"DECLARE @tp_UIVersion INT\n"+
												"DECLARE @tp_DirName nvarchar(256)\n"+
												"DECLARE @tp_LeafName nvarchar(128)\n"+
												"\n"+
												"set @tp_DirName= N'{1}'\n"+
												"set @tp_LeafName=N'{2}'\n"+
												"SET @tp_WebId = '{3}'\n"+
												"SET @tp_SiteId = '{4}'\n"+
												"SET @tp_ListId = '{5}'\n"+
												"\n"+
												"select TOP 1 Id, parentId, scopeId\n"+
												"FROM AllDocs\n"+
												"WHERE\n"+
												"AllDocs.DirName = @tp_DirName AND\n"+
												"AllDocs.LeafName = @tp_LeafName AND\n"+
												"AllDocs.WebId = @tp_WebId AND\n"+
                                                                                                "AllDocs.SiteId = @tp_SiteId AND\n"+
												"AllDocs.ListId = @tp_ListId AND\n"+
												"AllDocs.IsCurrentVersion = 1 AND\n"+
												"AllDocs.DeleteTransactionId = 0x\n"+
												"\n";

		public static string UIVersionIDQuery = "USE [{0}]\n"+
                                                "DECLARE @tp_WebId uniqueidentifier\n"+
                                                "DECLARE @tp_SiteId uniqueidentifier\n"+
                                                "DECLARE @tp_ListId uniqueidentifier\n"+
                                                "DECLARE @tp_Id uniqueidentifier\n"+
                                                "DECLARE @tp_UIVersion INT\n"+
                                                "DECLARE @tp_DirName nvarchar(256)\n"+
                                                "DECLARE @tp_LeafName nvarchar(128)\n"+
                                                "\n"+
                                                "set @tp_DirName= N'{1}'\n"+
                                                "set @tp_LeafName=N'{2}'\n"+
                                                "SET @tp_Id = '{3}'\n"+
                                                "SET @tp_WebId = '{4}'\n"+
                                                "SET @tp_SiteId = '{5}'\n"+
                                                "SET @tp_ListId = '{6}'\n"+
                                                "\n"+
                                                "select TOP 1 Id, parentId, scopeId\n"+
                                                "FROM AllDocs\n"+
                                                "WHERE\n"+
                                                "AllDocs.DirName = @tp_DirName AND\n"+
                                                "AllDocs.LeafName = @tp_LeafName AND\n"+
                                                "AllDocs.Id = @tp_Id AND\n"+
                                                "AllDocs.WebId = @tp_WebId AND\n"+
                                                "AllDocs.SiteId = @tp_SiteId AND\n"+
                                                "AllDocs.ListId = @tp_ListId AND\n"+
                                                "AllDocs.IsCurrentVersion = 1 AND\n"+
                                                "AllDocs.DeleteTransactionId = 0x\n"+
                                                "\n";

		public static string deleteAllDocsQuery = "USE [{0}]\n"+
												"DECLARE @tp_SiteId uniqueidentifier\n"+
												"DECLARE @tp_ListId uniqueidentifier\n"+
												"DECLARE @Id uniqueidentifier\n"+
												"DECLARE @tp_UIVersion INT\n"+
												"DECLARE @tp_DirName nvarchar(256)\n"+
												"DECLARE @tp_LeafName nvarchar(128)\n"+
												"DECLARE @tp_Version INT\n"+
												"DECLARE @tp_Level tinyint\n"+
												"DECLARE @tp_UIVersionString nvarchar(128)\n"+
												"\n"+
												"set @tp_DirName= N'{1}'\n"+
												"set @tp_LeafName=N'{2}'\n"+
												"SET @tp_SiteId = '{3}'\n"+
												"SET @tp_ListId = '{4}'\n"+
												"set @tp_UIVersionString= N'{5}'\n"+
												"set @Id = N'{6}'\n"+
												"set @tp_Level = {7}\n"+
												"\n"+
                                                "Delete from AllDocs\n"+
                                                "where\n"+
                                                "DirName = @tp_DirName AND\n"+
                                                "LeafName = @tp_LeafName AND\n"+
                                                "Id = @Id AND\n"+
                                                "Level = @tp_Level AND\n"+
                                                "UIVersionString = @tp_UIVersionString\n"+
                                                "\n";

		/// <summary>
		/// Placeholders are {1} Id, {2} SiteId and {3} Level, where Level is an unquoted number.
		/// Removes the AllDocStreams rows with exactly that Id, Level and SiteId, with no
		/// DeleteTransactionId condition. The GUIDs are assigned from N'...' literals that SQL
		/// Server converts to uniqueidentifier, so text that is not a GUID makes the SET fail.
		/// </summary>
		public static string deleteAllDocStreamsQuery = "USE [{0}]\n"+
												"DECLARE @tp_SiteId uniqueidentifier\n"+
												"DECLARE @tp_ListId uniqueidentifier\n"+
												"DECLARE @Id uniqueidentifier\n"+
												"DECLARE @tp_UIVersion INT\n"+
												"DECLARE @tp_DirName nvarchar(256)\n"+
												"DECLARE @tp_LeafName nvarchar(128)\n"+
												"DECLARE @tp_Version INT\n"+
												"DECLARE @tp_Level tinyint\n"+
												"DECLARE @tp_UIVersionString nvarchar(128)\n"+
												"\n"+
												"set @Id = N'{1}'\n"+
												"set @tp_SiteId = N'{2}'\n"+
												"set @tp_Level = {3}\n"+
												"\n"+
                                                "Delete AllDocStreams\n"+
                                                "FROM AllDocStreams\n"+
                                                "WHERE\n" +
                                                "AllDocStreams.Id = @Id AND\n" +
                                                "AllDocStreams.Level = @tp_Level AND\n" +
                                                "AllDocStreams.SiteId = @tp_SiteId\n" +
                                                "\n";

		/// <summary>
		/// Placeholders are {1} Id, {2} SiteId and {3} Version, where Version is a bare integer.
		/// Removes the AllDocVersions rows matching that Id, Version and SiteId. Level is not part
		/// of this key, unlike the AllDocStreams and AllDocs deletes.
		/// </summary>
		public static string deleteAllDocVersionsQuery = "USE [{0}]\n"+
												"DECLARE @tp_SiteId uniqueidentifier\n"+
												"DECLARE @tp_ListId uniqueidentifier\n"+
												"DECLARE @Id uniqueidentifier\n"+
												"DECLARE @tp_UIVersion INT\n"+
												"DECLARE @tp_DirName nvarchar(256)\n"+
												"DECLARE @tp_LeafName nvarchar(128)\n"+
												"DECLARE @tp_Version INT\n"+
												"DECLARE @tp_Level tinyint\n"+
												"DECLARE @tp_UIVersionString nvarchar(128)\n"+
												"\n"+
												"set @Id = N'{1}'\n"+
												"set @tp_SiteId = N'{2}'\n"+
												"set @tp_Version = {3}\n"+
												"\n"+
                                                "Delete AllDocVersions\n"+
                                                "WHERE\n" +
                                                "AllDocVersions.Id = @Id AND\n" +
                                                "AllDocVersions.Version = @tp_Version AND\n" +
                                                "AllDocVersions.SiteId = @tp_SiteId\n" +
                                                "\n";

		/// <summary>
		/// {1} tp_Id, {4} RowOrdinal, {5} Level and {6} CalculatedVersion are unquoted integers;
		/// {2} ListId and {3} SiteId are quoted GUIDs. The WHERE clause uses all six, so each value
		/// must equal the stored one for the row to go. Here tp_Id is an integer item id, not the
		/// uniqueidentifier Id used by the AllDocs templates.
		/// </summary>
		public static string deleteAllUserDataQuery = "USE [{0}]\n"+
												"DECLARE @tp_SiteId uniqueidentifier\n"+
												"DECLARE @tp_ListId uniqueidentifier\n"+
                                                "DECLARE @tp_Id INT\n"+
                                                "DECLARE @tp_RowOrdinal int\n"+
												"DECLARE @tp_UIVersion INT\n"+
												"DECLARE @tp_DirName nvarchar(256)\n"+
												"DECLARE @tp_LeafName nvarchar(128)\n"+
												"DECLARE @tp_CalculatedVersion INT\n"+
												"DECLARE @tp_Level tinyint\n"+
												"DECLARE @tp_UIVersionString nvarchar(128)\n"+
												"\n"+
                                                "set @tp_Id = {1}\n"+
                                                "set @tp_ListId = '{2}'\n"+
                                                "set @tp_SiteId = '{3}'\n"+
                                                "set @tp_RowOrdinal = {4}\n"+
                                                "set @tp_Level = {5}\n"+
                                                "set @tp_CalculatedVersion = {6}\n"+
                                                "\n"+
                                                "Delete AllUserData\n"+
                                                "WHERE\n"+
                                                "AllUserData.tp_Id = @tp_Id AND\n" +
                                                "AllUserData.tp_ListId = @tp_ListId AND\n" +
                                                "AllUserData.tp_SiteId = @tp_SiteId AND\n" +
                                                "AllUserData.tp_RowOrdinal = @tp_RowOrdinal AND\n" +
                                                "AllUserData.tp_Level = @tp_Level AND\n" +
                                                "AllUserData.tp_CalculatedVersion = @tp_CalculatedVersion\n" +
                                                "\n";

		/// <summary>
		/// Placeholders are {1} tp_Id, {2} SiteId, {3} DirName, {4} LeafName, {5} Level, {6}
		/// UIVersion and {7} CalculatedVersion. {1}, {5}, {6} and {7} are unquoted and must be
		/// integers, and the quoted names need their quotes doubled. The delete matches on tp_Id,
		/// SiteId, DirName, LeafName, Level and CalculatedVersion.
		/// </summary>
		public static string deleteAllUserDataJunctionsQuery = "USE [{0}]\n"+
												"DECLARE @tp_SiteId uniqueidentifier\n"+
												"DECLARE @tp_ListId uniqueidentifier\n"+
                                                "DECLARE @tp_Id INT\n"+
                                                "DECLARE @tp_RowOrdinal int\n"+
												"DECLARE @tp_UIVersion INT\n"+
												"DECLARE @tp_DirName nvarchar(256)\n"+
												"DECLARE @tp_LeafName nvarchar(128)\n"+
												"DECLARE @tp_CalculatedVersion INT\n"+
												"DECLARE @tp_Level tinyint\n"+
												"DECLARE @tp_UIVersionString nvarchar(128)\n"+
												"\n"+
                                                "set @tp_Id = {1}\n"+
                                                "set @tp_SiteId = N'{2}'\n"+
                                                "set @tp_DirName = N'{3}'\n"+
                                                "set @tp_LeafName = N'{4}'\n"+
                                                "set @tp_Level = {5}\n"+
                                                "set @tp_UIVersion = {6}\n"+
                                                "set @tp_CalculatedVersion = {7}\n"+
                                                "\n"+
                                                "Delete AllUserDataJunctions\n"+
                                                "WHERE\n"+
                                                "AllUserDataJunctions.tp_Id = @tp_Id AND\n" +
                                                "AllUserDataJunctions.tp_SiteId = @tp_SiteId AND\n" +
                                                "AllUserDataJunctions.tp_DirName = @tp_DirName AND\n" +
                                                "AllUserDataJunctions.tp_LeafName = @tp_LeafName AND\n" +
                                                "AllUserDataJunctions.tp_Level = @tp_Level AND\n" +
                                                "AllUserDataJunctions.tp_CalculatedVersion = @tp_CalculatedVersion\n" +
                                                "\n";

		/// <summary>
		/// {1} is the Id and {2} the SiteId passed to the stored procedure
		/// proc_DropWorkflowAssociation, in the order SiteId, Id, then a DropAll flag fixed at 1.
		/// Which rows go is decided inside that procedure, not by this text.
		/// </summary>
		public static string dropWorkFlowQuery = "USE [{0}]\n"+
                                                "DECLARE @Id uniqueidentifier\n"+
                                                "DECLARE @DropAll int\n"+
                                                "DECLARE @SiteId uniqueidentifier\n"+
                                                "\n"+
												"set @Id = '{1}'\n"+
												"set @DropAll = 1\n"+
												"set @SiteId = '{2}'\n"+
                                                "execute proc_DropWorkflowAssociation @SiteId, @Id, @DropAll\n"+
                                                "\n";

		/// <summary>
		/// Placeholders are {1} WebId, {2} SiteId and {3} ListId. workflowAssociation stores WebId
		/// and ListId as varbinary(16) (see loadWorkflowAssociationInfo), so they are converted to
		/// uniqueidentifier before the comparison; the workflow table already holds them as
		/// uniqueidentifier. Returns one row with two XML columns, associations first and then
		/// workflow rows, and a column is NULL when its table has no match.
		/// </summary>
		public static string listAssocQuery = "USE [{0}]\n"+
                                                "DECLARE @WebId uniqueidentifier\n"+
                                                "DECLARE @SiteId uniqueidentifier\n"+
                                                "DECLARE @workflowAssocOutput XML\n"+
                                                "DECLARE @workflowOutput XML\n"+
                                                "DECLARE @ListId uniqueidentifier\n"+
                                                "\n"+
                                                "set @WebId = '{1}'\n"+
												"set @SiteId = '{2}'\n"+
                                                "set @ListId = '{3}'\n"+
                                                "\n"+
                                                "set @workflowAssocOutput = (select * from workflowAssociation\n"+
                                                "where\n"+
                                                "SiteId = @SiteId AND\n"+
                                                "convert(uniqueidentifier, WebId) = @WebId AND\n"+
                                                "convert(uniqueidentifier, ListId) = @ListId\n"+
                                                "FOR XML AUTO, BINARY BASE64)\n"+
                                                "\n"+
                                                "set @workflowOutput = (select * from workflow\n"+
                                                "where\n"+
                                                "SiteId = @SiteId AND\n"+
                                                "WebId = @WebId AND\n"+
                                                "ListId = @ListId\n"+
                                                "FOR XML AUTO, BINARY BASE64)\n"+
                                                "\n"+
                                                "Select @workflowAssocOutput, @workflowOutput\n";

		/// <summary>
		/// Uses the same placeholders and filters as listAssocQuery, including the
		/// varbinary-to-uniqueidentifier conversion, but deletes: workflowAssociation rows first,
		/// then workflow rows for the list. The text ends without a trailing newline, so anything
		/// appended after formatting would join the last line.
		/// </summary>
		public static string deleteListWFAssocQuery = "USE [{0}]\n"+
                                                "DECLARE @Id uniqueidentifier\n"+
                                                "DECLARE @WebId uniqueidentifier\n"+
                                                "DECLARE @SiteId uniqueidentifier\n"+
                                                "DECLARE @ListId uniqueidentifier\n"+
                                                "\n"+
                                                "set @WebId = '{1}'\n"+
												"set @SiteId = '{2}'\n"+
                                                "set @ListId = '{3}'\n"+
                                                "\n"+
                                                "delete from workflowAssociation\n"+
                                                "where\n"+
                                                "SiteId = @SiteId AND\n"+
                                                "convert(uniqueidentifier, WebId) = @WebId AND\n"+
                                                "convert(uniqueidentifier, ListId) = @ListId\n"+
                                                "\n"+
                                                "delete from workflow\n"+
                                                "where\n"+
                                                "SiteId = @SiteId AND\n"+
                                                "WebId = @WebId AND\n"+
                                                "ListId = @ListId";

        /// <summary>
        /// Placeholders are {1} ListId, {2} DirName, {3} LeafName and {4} DoclibRowId, where
        /// DoclibRowId is an unquoted integer. Only the list id filters the select, which returns
        /// tp_RootFolder and tp_scopeId of the non-deleted AllLists row. The other values are still
        /// assigned, so {4} must be a valid number or the batch does not parse.
        /// </summary>
        public static string listRootFolderQuery = "USE [{0}]\n" +
                                                "DECLARE @tp_ListId uniqueidentifier\n" +
                                                "DECLARE @tp_DirName nvarchar(256)\n" +
                                                "DECLARE @tp_LeafName nvarchar(128)\n" +
                                                "DECLARE @tp_DoclibRowId int\n" +
                                                "\n" +
                                                "set @tp_ListId = N'{1}'\n" +
                                                "set @tp_DirName= N'{2}'\n" +
                                                "set @tp_LeafName=N'{3}'\n" +
                                                "set @tp_DoclibRowId={4}\n" +
                                                "select tp_RootFolder, tp_scopeId\n" +
                                                "FROM alllists\n" +
                                                "WHERE\n" +
                                                "alllists.tp_Id = @tp_ListId AND\n" +
                                                "alllists.tp_DeleteTransactionId = 0x\n" +
                                                "\n";

		/// <summary>
		/// Placeholders are {1} WebId, {2} SiteId, {3} ListId, {4} DirName, {5} LeafName and {6}
		/// DoclibRowId, where DoclibRowId is unquoted. Returns Id and scopeId from AllDocs for
		/// every non-deleted row at that path. Unlike the UIVersion lookups, there is no TOP or
		/// IsCurrentVersion filter, so one row per stored version can come back.
		/// </summary>
		public static string listFolderQuery = "USE [{0}]\n" +
												"DECLARE @tp_webId uniqueidentifier\n" +
												"DECLARE @tp_SiteId uniqueidentifier\n" +
												"DECLARE @tp_ListId uniqueidentifier\n" +
												"DECLARE @tp_DirName nvarchar(256)\n" +
												"DECLARE @tp_LeafName nvarchar(128)\n" +
												"DECLARE @tp_DoclibRowId int\n" +
                                                "\n" +
                                                "set @tp_webId = N'{1}'\n" +
												"set @tp_SiteId = N'{2}'\n" +
                                                "set @tp_ListId = N'{3}'\n" +
                                                "set @tp_DirName= N'{4}'\n" +
                                                "set @tp_LeafName=N'{5}'\n" +
                                                "set @tp_DoclibRowId={6}\n" +
                                                "select Id, scopeId\n" +
                                                "FROM AllDocs\n" +
                                                "WHERE\n" +
                                                "AllDocs.DirName = @tp_DirName AND\n" +
                                                "AllDocs.LeafName = @tp_LeafName AND\n" +
                                                "AllDocs.WebId = @tp_webId AND\n" +
                                                "AllDocs.SiteId = @tp_SiteId AND\n" +
                                                "AllDocs.ListId = @tp_ListId AND\n" +
                                                "AllDocs.DeleteTransactionId = 0x\n" +
                                                "\n";

        /// <summary>
        /// Maps column name to SQL type text for the tables getColumnType recognizes; filled once
        /// by the load methods and shared by all callers in the process. Hashtable keys match
        /// case-sensitively, so a lookup must use the same spelling as the load method.
        /// </summary>
        public static System.Collections.Hashtable m_allUserData = new System.Collections.Hashtable();
        public static System.Collections.Hashtable m_allDocs = new System.Collections.Hashtable();
        public static System.Collections.Hashtable m_allDocVersions = new System.Collections.Hashtable();
        public static System.Collections.Hashtable m_allDocStreams = new System.Collections.Hashtable();
        /// <summary>
        /// Filled by loadWorkflowAssociationInfo. WebId, ListId, ParentId, TaskListId and
        /// HistoryListId are recorded as varbinary(16) here, so getColumnValue writes them as 0x
        /// hex literals rather than quoted GUIDs.
        /// </summary>
        public static System.Collections.Hashtable m_workflowAssociation = new System.Collections.Hashtable();
        /// <summary>
        /// In this table WebId, ListId and the other ids are uniqueidentifier, so getColumnValue
        /// writes them as quoted strings. The exception is AdminTaskListId, which is recorded as
        /// varbinary(16).
        /// </summary>
        public static System.Collections.Hashtable m_workflow = new System.Collections.Hashtable();

        /// <summary>
        /// Writes each byte as two uppercase hex digits with no separator or prefix, so {0x00,
        /// 0x1F, 0xAB} gives 001FAB. getColumnValue adds the 0x to form a SQL binary literal. An
        /// empty array gives an empty string, and that caller then produces 0x, the empty binary
        /// value.
        /// </summary>
        public static string ToHexString(byte[] bytes)
        {
			string retStr = "";
			for (int i=0;i<bytes.Length;i++)
			{
				retStr += bytes[i].ToString("X2");
			}
                            return retStr;
        }

        /// <summary>
        /// Null passes through as null. Any other input goes to Convert.FromBase64String, which
        /// throws FormatException on text that is not valid base64.
        /// </summary>
        public static byte[] ConvertBase64ToBinary(string base64String)
        {
            if (base64String == null)
            {
                return null;
            }
            else
            {
                // Example: AAE= decodes to the two bytes 0x00 0x01.
                return Convert.FromBase64String(base64String);
            }
        }

        /// <summary>
        /// Returns the base64 text of the string's ASCII bytes; null returns null.
        /// </summary>
        public static string ConvertToBase64(string asciiString)
        {
            if (asciiString == null)
            {
                return null;
            }
            else
            {
                // ASCIIEncoding replaces every character above 0x7F with '?', so non-ASCII text
                // does not come back unchanged when decoded.
                ASCIIEncoding enc = new ASCIIEncoding();
                byte[] bArr = enc.GetBytes(asciiString);
                // Example: AB is bytes 0x41 0x42, which encode as QUI=.
                return Convert.ToBase64String(bArr);
            }
        }

        /// <summary>
        /// Fills m_allDocStreams once. The Count check turns repeat calls into no-ops, which
        /// matters because Hashtable.Add throws ArgumentException on a key that is already present.
        /// </summary>
        public static void loadAllDocStreamsInfo()
        {
            if (m_allDocStreams.Count > 0)
                return;
            m_allDocStreams.Add("SiteId", "uniqueidentifier");
            m_allDocStreams.Add("Id", "uniqueidentifier");
            m_allDocStreams.Add("Size", "int");
            // Content is an image column, so its base64 value from the backup XML is written back
            // as a 0x hex literal.
            m_allDocStreams.Add("Content", "image");
            m_allDocStreams.Add("Level", "tinyint");
            m_allDocStreams.Add("DeleteTransactionId", "varbinary(16)");
            m_allDocStreams.Add("ParentId", "uniqueidentifier");
        }

        /// <summary>
        /// Uses the same fill-once pattern for AllDocVersions. MetaInfo and Content are image
        /// columns and DeleteTransactionId is varbinary(16), so getColumnValue sends all three
        /// through its base64-to-hex branch.
        /// </summary>
        public static void loadAllDocVersionsInfo()
        {
            if (m_allDocVersions.Count > 0)
                return;
            m_allDocVersions.Add("SiteId", "uniqueidentifier");
            m_allDocVersions.Add("Id", "uniqueidentifier");
            m_allDocVersions.Add("Version", "int");
            m_allDocVersions.Add("TimeCreated", "datetime");
            m_allDocVersions.Add("DocFlags", "int");
            m_allDocVersions.Add("MetaInfoSize", "int");
            m_allDocVersions.Add("Size", "int");
            m_allDocVersions.Add("MetaInfo", "image");
            m_allDocVersions.Add("Content", "image");
            m_allDocVersions.Add("CheckinComment", "nvarchar(1023)");
            m_allDocVersions.Add("Level", "tinyint");
            m_allDocVersions.Add("DraftOwnerId", "int");
            m_allDocVersions.Add("DeleteTransactionId", "varbinary(16)");
            m_allDocVersions.Add("VirusVendorID", "int");
            m_allDocVersions.Add("VirusStatus", "int");
            m_allDocVersions.Add("VirusInfo", "nvarchar(255)");
        }

        /// <summary>
        /// Holds the AllDocs column types. The binary entries (DeleteTransactionId, MetaInfo,
        /// UnVersionedMetaInfo, BuildDependencySet) become 0x literals, the uniqueidentifier and
        /// datetime entries become quoted strings, and the nvarchar and ntext entries become N'...'
        /// strings.
        /// </summary>
        public static void loadAllDocsInfo()
        {
            if (m_allDocs.Count > 0)
                return;
            m_allDocs.Add("Id", "uniqueidentifier");
            m_allDocs.Add("SiteId", "uniqueidentifier");
            m_allDocs.Add("DirName", "nvarchar(256)");
            m_allDocs.Add("LeafName", "nvarchar(128)");
            m_allDocs.Add("WebId", "uniqueidentifier");
            m_allDocs.Add("ListId", "uniqueidentifier");
            m_allDocs.Add("DoclibRowId", "int");
            m_allDocs.Add("Type", "tinyint");
            m_allDocs.Add("Size", "int");
            m_allDocs.Add("MetaInfoSize", "int");
            m_allDocs.Add("Version", "int");
            m_allDocs.Add("UIVersion", "int");
            m_allDocs.Add("Dirty", "bit");
            m_allDocs.Add("ListDataDirty", "bit");
            m_allDocs.Add("CacheParseId", "uniqueidentifier");
            m_allDocs.Add("DocFlags", "int");
            m_allDocs.Add("ThicketFlag", "bit");
            m_allDocs.Add("CharSet", "int");
            m_allDocs.Add("ProgId", "nvarchar(255)");
            m_allDocs.Add("TimeCreated", "datetime");
            m_allDocs.Add("TimeLastModified", "datetime");
            m_allDocs.Add("TimeLastWritten", "datetime");
            m_allDocs.Add("DeleteTransactionId", "varbinary(16)");
            m_allDocs.Add("SetupPathVersion", "tinyint");
            m_allDocs.Add("SetupPath", "nvarchar(255)");
            m_allDocs.Add("SetupPathUser", "nvarchar(255)");
            m_allDocs.Add("CheckoutUserId", "int");
            m_allDocs.Add("CheckoutDate", "datetime");
            m_allDocs.Add("CheckoutExpires", "datetime");
            m_allDocs.Add("VersionCreatedSinceSTCheckout", "bit");
            m_allDocs.Add("VirusVendorID", "int");
            m_allDocs.Add("VirusStatus", "int");
            m_allDocs.Add("VirusInfo", "nvarchar(255)");
            m_allDocs.Add("MetaInfo", "image");
            m_allDocs.Add("UnVersionedMetaInfo", "image");
            m_allDocs.Add("UnVersionedMetaInfoSize", "int");
            m_allDocs.Add("UnVersionedMetaInfoVersion", "int");
            m_allDocs.Add("WelcomePageUrl", "nvarchar(260)");
            m_allDocs.Add("WelcomePageParameters", "ntext");
            m_allDocs.Add("IsCurrentVersion", "bit");
            m_allDocs.Add("Level", "tinyint");
            m_allDocs.Add("CheckinComment", "nvarchar(1023)");
            m_allDocs.Add("AuditFlags", "int");
            m_allDocs.Add("InheritAuditFlags", "int");
            m_allDocs.Add("DraftOwnerId", "int");
            m_allDocs.Add("ParentId", "uniqueidentifier");
            m_allDocs.Add("ScopeId", "uniqueidentifier");
            m_allDocs.Add("BuildDependencySet", "image");
            m_allDocs.Add("ParentVersion", "int");
            m_allDocs.Add("TransformerId", "int");
            m_allDocs.Add("ParentLeafName", "nvarchar(128)");
            m_allDocs.Add("CtoOffset", "smallint");
            m_allDocs.Add("ItemChildCount", "int");
            m_allDocs.Add("FolderChildCount", "int");
        }

        /// <summary>
        /// Holds the AllUserData column types. Of the generically named columns, only nvarchar1 to
        /// nvarchar3 are listed; others such as nvarchar4 or int1 get their type from the
        /// name-prefix rule in getColumnType.
        /// </summary>
        public static void loadAllUserDataInfo()
        {
            if (m_allUserData.Count > 0)
                return;
            m_allUserData.Add("tp_ID", "int");
            m_allUserData.Add("tp_ListId", "uniqueidentifier");
            m_allUserData.Add("tp_SiteId", "uniqueidentifier");
            m_allUserData.Add("tp_RowOrdinal", "int");
            m_allUserData.Add("tp_Version", "int");
            m_allUserData.Add("tp_Author", "int");
            m_allUserData.Add("tp_Editor", "int");
            m_allUserData.Add("tp_Modified", "datetime");
            m_allUserData.Add("tp_Created", "datetime");
            m_allUserData.Add("tp_Ordering", "varchar(512)");
            m_allUserData.Add("tp_ThreadIndex", "varbinary(512)");
            m_allUserData.Add("tp_HasAttachment", "bit");
            m_allUserData.Add("tp_ModerationStatus", "bit");
            m_allUserData.Add("tp_IsCurrent", "bit");
            m_allUserData.Add("tp_ItemOrder", "float");
            m_allUserData.Add("tp_InstanceID", "int");
            m_allUserData.Add("tp_GUID", "uniqueidentifier");
            m_allUserData.Add("tp_CopySource", "nvarchar(260)");
            m_allUserData.Add("tp_HasCopyDestinations", "bit");
            m_allUserData.Add("tp_AuditFlags", "int");
            m_allUserData.Add("tp_InheritAuditFlags", "int");
            m_allUserData.Add("tp_WorkflowVersion", "int");
            m_allUserData.Add("tp_WorkflowInstanceID", "uniqueidentifier");
            m_allUserData.Add("tp_Size", "int");
            m_allUserData.Add("tp_DirName", "nvarchar(256)");
            m_allUserData.Add("tp_LeafName", "nvarchar(128)");
            m_allUserData.Add("tp_DeleteTransactionId", "varbinary(16)");
            m_allUserData.Add("tp_ContentType", "nvarchar(255)");
            // tContentTypeId starts with the prefix that getColumnValue treats as binary, so
            // content type ids are written as 0x hex.
            m_allUserData.Add("tp_ContentTypeId", "tContentTypeId");
            m_allUserData.Add("nvarchar1", "nvarchar(255)");
            m_allUserData.Add("nvarchar2", "nvarchar(255)");
            m_allUserData.Add("nvarchar3", "nvarchar(255)");
            m_allUserData.Add("tp_Level", "tinyint");
            m_allUserData.Add("tp_IsCurrentVersion", "bit");
            m_allUserData.Add("tp_UIVersion", "int");
            m_allUserData.Add("tp_CalculatedVersion", "int");
            m_allUserData.Add("tp_DraftOwnerId", "int");
            m_allUserData.Add("tp_CheckoutUserId", "int");
        }

        /// <summary>
        /// Holds the workflowAssociation column types. In getColumnValue, tContentTypeId takes the
        /// binary branch and ntext(16) takes the N'...' branch. tPermMask matches no branch, so it
        /// is written unquoted after HTML decoding.
        /// </summary>
        public static void loadWorkflowAssociationInfo()
        {
            if (m_workflowAssociation.Count > 0)
                return;
            m_workflowAssociation.Add("Id", "uniqueidentifier");
            m_workflowAssociation.Add("BaseId", "uniqueidentifier");
            m_workflowAssociation.Add("ParentId", "varbinary(16)");
            m_workflowAssociation.Add("Name", "nvarchar(510)");
            m_workflowAssociation.Add("Description", "nvarchar(2046)");
            m_workflowAssociation.Add("StatusFieldName", "nvarchar(128)");
            m_workflowAssociation.Add("SiteId", "uniqueidentifier");
            m_workflowAssociation.Add("WebId", "varbinary(16)");
            m_workflowAssociation.Add("ListId", "varbinary(16)");
            m_workflowAssociation.Add("ContentTypeId", "tContentTypeId");
            m_workflowAssociation.Add("InstanceCount", "int");
            m_workflowAssociation.Add("InstanceCountDirty", "bit");
            m_workflowAssociation.Add("TaskListId", "varbinary(16)");
            m_workflowAssociation.Add("HistoryListId", "varbinary(16)");
            m_workflowAssociation.Add("TaskListTitle", "nvarchar(510)");
            m_workflowAssociation.Add("HistoryListTitle", "nvarchar(510)");
            m_workflowAssociation.Add("Configuration", "int");
            m_workflowAssociation.Add("AutoCleanupDays", "int");
            m_workflowAssociation.Add("Author", "int");
            m_workflowAssociation.Add("Created", "datetime");
            m_workflowAssociation.Add("Modified", "datetime");
            m_workflowAssociation.Add("InstantiationParams", "ntext(16)");
            m_workflowAssociation.Add("PermissionsManual", "tPermMask");
            m_workflowAssociation.Add("Version", "int");
        }

        /// <summary>
        /// Holds the workflow table column types. Apart from AdminTaskListId, the id columns are
        /// uniqueidentifier, while InstanceData and History are image columns written as hex.
        /// </summary>
        public static void loadWorkflowInfo()
        {
            if (m_workflow.Count > 0)
                return;
            m_workflow.Add("Id", "uniqueidentifier");
            m_workflow.Add("TemplateId", "uniqueidentifier");
            m_workflow.Add("SiteId", "uniqueidentifier");
            m_workflow.Add("WebId", "uniqueidentifier");
            m_workflow.Add("ListId", "uniqueidentifier");
            m_workflow.Add("TaskListId", "uniqueidentifier");
            m_workflow.Add("AdminTaskListId", "varbinary(16)");
            m_workflow.Add("ItemId", "int");
            m_workflow.Add("ItemGUID", "uniqueidentifier");
            m_workflow.Add("Author", "int");
            m_workflow.Add("Created", "datetime");
            m_workflow.Add("Modified", "datetime");
            m_workflow.Add("InternalState", "int");
            m_workflow.Add("LockMachineId", "uniqueidentifier");
            m_workflow.Add("LockMachinePID", "int");
            m_workflow.Add("InstanceDataVersion", "int");
            m_workflow.Add("InstanceDataSize", "int");
            m_workflow.Add("InstanceData", "image");
            m_workflow.Add("Modifications", "ntext");
            m_workflow.Add("HistorySize", "int");
            m_workflow.Add("History", "image");
            m_workflow.Add("StatusVersion", "int");
            m_workflow.Add("Status1", "int");
            m_workflow.Add("Status2", "int");
            m_workflow.Add("Status3", "int");
            m_workflow.Add("Status4", "int");
            m_workflow.Add("Status5", "int");
            m_workflow.Add("Status6", "int");
            m_workflow.Add("Status7", "int");
            m_workflow.Add("Status8", "int");
            m_workflow.Add("Status9", "int");
            m_workflow.Add("Status10", "int");
            m_workflow.Add("TextStatus1", "nvarchar(256)");
            m_workflow.Add("TextStatus2", "nvarchar(256)");
            m_workflow.Add("TextStatus3", "nvarchar(256)");
            m_workflow.Add("TextStatus4", "nvarchar(256)");
            m_workflow.Add("TextStatus5", "nvarchar(256)");
        }

        /// <summary>
        /// Fills all six type tables. Call it before getColumnType: until then every known-table
        /// lookup misses, and only the name-prefix fallback can produce a type. Repeat calls add
        /// nothing, because each loader returns early once its table has entries.
        /// </summary>
        public static void loadTableInfo()
        {
            loadAllUserDataInfo();
            loadAllDocsInfo();
            loadAllDocVersionsInfo();
            loadAllDocStreamsInfo();
            loadWorkflowAssociationInfo();
            loadWorkflowInfo();
        }

        /// <summary>
        /// Returns the SQL type text of a column, or an empty string when none can be found. The
        /// table name is matched case-insensitively against the six known tables, while the column
        /// name must match the stored key exactly.
        /// </summary>
        public static string getColumnType(string columnName, string tableName)
        {
            string returnVal = "";
            // Starts as an empty string rather than null. An unrecognized table name leaves it
            // that way, and because the value is not null it skips the prefix fallback below, so
            // the method returns an empty string.
            object type = "";
            // Lowercasing and then testing CompareTo == 0 is an exact match on the lowercased
            // name: AllDocs and ALLDOCS both select m_allDocs, but AllDocs2 matches nothing.
            if (tableName.ToLower().CompareTo("alldocs") == 0)
            {
                // Indexing a Hashtable with a missing key returns null rather than throwing, and
                // the null test below depends on that.
                type = m_allDocs[columnName];
            }
            else if (tableName.ToLower().CompareTo("alldocversions") == 0)
            {
                type = m_allDocVersions[columnName];
            }
            else if (tableName.ToLower().CompareTo("alldocstreams") == 0)
            {
                type = m_allDocStreams[columnName];
            }
            else if (tableName.ToLower().CompareTo("alluserdata") == 0)
            {
                type = m_allUserData[columnName];
            }
            else if (tableName.ToLower().CompareTo("workflowassociation") == 0)
            {
                type = m_workflowAssociation[columnName];
            }
            else if (tableName.ToLower().CompareTo("workflow") == 0)
            {
                type = m_workflow[columnName];
            }

            // A known table with an unlisted column, or tables not yet loaded, falls back to the
            // type named by the column's prefix. For example, AllUserData int3 gives int and
            // nvarchar7 gives nvarchar(255).
            if (type == null)
            {
                if (columnName.StartsWith("nvarchar"))
                {
                    type = "nvarchar(255)";
                }
                else if (columnName.StartsWith("ntext"))
                {
                    type = "ntext";
                }
                else if (columnName.StartsWith("bit"))
                {
                    type = "bit";
                }
                else if (columnName.StartsWith("int"))
                {
                    type = "int";
                }
                else if (columnName.StartsWith("float"))
                {
                    type = "float";
                }
                else if (columnName.StartsWith("datetime"))
                {
                    type = "datetime";
                }
                else if (columnName.StartsWith("sql_variant"))
                {
                    type = "sql_variant";
                }
                else if (columnName.StartsWith("uniqueidentifier"))
                {
                    type = "uniqueidentifier";
                }
            }

            // Null at this point means neither a table entry nor a prefix matched, and an empty
            // string is returned in place of null.
            if (type != null)
                returnVal = type.ToString();

            return returnVal;
        }

        /// <summary>
        /// Turns a column value read back from XML into SQL literal text for the type from
        /// getColumnType. The type is lowercased and matched by prefix. varchar and text do not
        /// match nvarchar or ntext, because StartsWith anchors at the first character. Types that
        /// fit no branch, such as int, bit, float, tinyint, smallint or an empty type, come back
        /// HTML-decoded and unquoted.
        /// </summary>
        public static string getColumnValue(string columnValue, string columnType)
        {
            string colValue = columnValue;
            if (columnType.ToLower().StartsWith("uniqueidentifier") || columnType.ToLower().StartsWith("varchar") || columnType.ToLower().StartsWith("datetime") || columnType.ToLower().StartsWith("text") || columnType.ToLower().StartsWith("xml"))
            {
                // Decoding runs before quote doubling, so a quote written as an entity in the XML
                // is escaped too: a'b becomes 'a''b'. A null or empty value becomes '', an empty
                // string literal, not NULL.
                return "'" + getDecodedLiteralText(columnValue) + "'";
            }
            else if (columnType.ToLower().StartsWith("binary") || columnType.ToLower().StartsWith("varbinary") || columnType.ToLower().StartsWith("tcontenttypeid") || columnType.ToLower().StartsWith("image"))
            {
                // Binary-like values arrive as base64 from BINARY BASE64 output and are rewritten
                // as hex, so AAE= becomes 0x0001. A null value becomes the keyword NULL. The hex
                // text then passes through HtmlDecode below, which leaves it unchanged because it
                // has no entities.
                colValue = columnValue == null ? "NULL" : "0x" + ToHexString(SQLQueries.ConvertBase64ToBinary(columnValue));
            }
            else if (columnType.ToLower().StartsWith("nvarchar") || columnType.ToLower().StartsWith("ntext"))
            {
                // The N prefix keeps the literal Unicode. Example: Tom&amp;Jerry's decodes to
                // Tom&Jerry's and is returned as N'Tom&Jerry''s'.
                return "N'" + getDecodedLiteralText(columnValue) + "'";
            }

            // For the unquoted types the decoded text is inserted as it stands, so it must already
            // be a valid SQL literal such as 42 or 1.
            return SPEncode.HtmlDecode(colValue);
        }

        /// <summary>
        /// Serves the quoted branches of getColumnValue. It returns an empty string for null or
        /// empty input; otherwise it HTML-decodes and then doubles single quotes. The null test
        /// after decoding keeps getEscapedString from ever receiving null, which would throw there.
        /// </summary>
        private static string getDecodedLiteralText(string columnValue)
        {
            if (columnValue == null || columnValue.Length == 0)
                return "";
            string decoded = SPEncode.HtmlDecode(columnValue);
            return decoded == null ? "" : getEscapedString(decoded);
        }

        /// <summary>
        /// Serializes only the DataSet's first table. The output is an opening table-name tag, then
        /// one element per cell, row after row with no element per row, then the closing tag.
        /// Column and table names are used as element names unchanged. A DataSet with no tables
        /// throws on Tables[0], and a table with no rows gives only the opening and closing tags.
        /// </summary>
        public static string GetXMLOutput(DataSet oDataSet)
        {
            StringBuilder sb = new StringBuilder();
            string tableName = oDataSet.Tables[0].TableName;
            sb.Append("<" + tableName + ">");
            for (int row = 0; row < oDataSet.Tables[0].Rows.Count; row++)
            {
                for (int col = 0; col < oDataSet.Tables[0].Columns.Count; col++)
                {
                    string columnName = oDataSet.Tables[0].Columns[col].ColumnName;
                    // Database nulls arrive as DBNull.Value, which is not null. They pass the
                    // check below and become empty elements, because DBNull.ToString() returns an
                    // empty string.
                    object value = oDataSet.Tables[0].Rows[row][col];
                    if (value != null)
                    {
                        // Values are HTML-encoded so markup characters stay text: a column Name
                        // holding a<b gives <Name>a&lt;b</Name>.
                        string element = "<" + columnName + ">" + SPEncode.HtmlEncode(value.ToString()) + "</" + columnName + ">";
                        sb.Append(element);
                    }
                }
            }
            sb.Append("</" + tableName + ">");
            return sb.ToString();
        }

        /// <summary>
        /// {0} is a GUID string. With no USE line, the batch runs in whatever database the
        /// connection is using. The GUID is converted to its 16 bytes, and XQuery renders them as
        /// base64 text, the same form BINARY BASE64 uses for a 16-byte varbinary column. Sixteen
        /// bytes always give 24 base64 characters, which fits varchar(32).
        /// </summary>
        public static string uniqueIdentifierToBase64 = "DECLARE @ID uniqueidentifier\n" +
                                                "declare @bin varbinary(16)\n" +
                                                "SET @ID = '{0}'\n" +
                                                "select @bin = convert(varbinary, @ID)\n" +
                                                "\n" +
                                                "select cast(N'' as xml).value('xs:base64Binary(xs:hexBinary(sql:variable(\"@bin\")))', 'varchar(32)')";

        /// <summary>
        /// {0} is the varchar length for the base64 text, {1} the base64 text, and {2} the
        /// varbinary size of the result; {0} and {2} are bare numbers. {0} must be at least the
        /// length of the text, because assigning longer text to the varchar variable cuts it short.
        /// For the 24-character base64 of a 16-byte id, {0}=24 and {2}=16 fit.
        /// </summary>
        public static string base64Tobinary = "DECLARE @ID uniqueidentifier\n" +
                                                "declare @str varchar({0})\n" +
                                                "SET @str = '{1}'\n" +
                                                "select cast(N'' as xml).value('xs:base64Binary(sql:variable(\"@str\"))', 'varbinary({2})')";
    }
}
