/*
 * Builds parameterized SQL SELECT text for reading documents, list items, folders, lists, views,
 * webs, sites and workflow associations directly from database tables. Each method fills two out
 * strings: the query, whose @i_ placeholders the caller must bind, and a comma-separated
 * declaration list giving each placeholder's SQL type. Query text is assembled from the static
 * select-field strings lower down. Those strings are read on every call, so changing one changes
 * every later query built from it. The list-item methods also append caller-supplied column names
 * to their base field list. Nothing here opens a connection or runs a query; executing the pair is
 * left to the caller.
 */
using System;
using System.Collections.Specialized;

namespace SPDirectDip
{
    /// <summary>
    /// Every member is static, so the class is used without an instance. Every query method follows
    /// the same contract: assign both out values and return nothing. Names in each declaration
    /// string must match the placeholders in the query string built beside it.
    /// </summary>
    class CDirectAccessQuery
    {
        #region Query Templates

        #region File
        public static void GetFileContent_AllDocStreams(out string sQuery, out string sParamDeclarations)
        {
            sQuery = "SELECT content from AllDocStreams where Id = @i_ItemGuid and Level = @i_Level and DeleteTransactionId = 0x ";
            sParamDeclarations = "@i_ItemGuid uniqueidentifier,@i_Level tinyint";
        }

        public static void GetFileContent_AllDocVersions(out string sQuery, out string sParamDeclarations)
        {
            sQuery = "SELECT content from AllDocVersions where Id = @i_ItemGuid and Version = @i_Version and DeleteTransactionId = 0x ";
            sParamDeclarations = "@i_ItemGuid uniqueidentifier,@i_Version int";
        }

        /// <summary>
        /// Reads the ParentId, Size and Level metadata of a stream row instead of its content.
        /// Unlike the content query, it does not filter on DeleteTransactionId, so the caller gets
        /// whatever row matches Id and Level.
        /// </summary>
        public static void GetFileById_AllDocStreams(out string sQuery, out string sParamDeclarations)
        {
            sQuery = "SELECT " + sFileById_AllDocStreams_SelectFields + " from AllDocStreams where Id = @i_ItemGuid and Level = @i_Level";
            sParamDeclarations = "@i_ItemGuid uniqueidentifier,@i_Level tinyint";
        }

        public static void GetFileById_AllDocVersions(out string sQuery, out string sParamDeclarations)
        {
            sQuery = "SELECT " + sFileById_AllDocVersions_SelectFields + " from AllDocVersions where SiteId = @i_SiteGuid and Id = @i_ItemGuid and Version = @i_UIVersion and DeleteTransactionId = 0x";
            sParamDeclarations = "@i_SiteGuid uniqueidentifier,@i_ItemGuid uniqueidentifier,@i_UIVersion int";
        }
        #endregion File

        #region List Item
        /// <summary>
        /// Finds the current, undeleted document row (Type = 0) by folder path and file name, plus
        /// its matching user-data row. Entries in sVariableFields are added to the select list
        /// after the fixed fields, in collection order.
        /// </summary>
        public static void GetListItemByName(StringCollection sVariableFields, out string sQuery, out string sParamDeclarations)
        {
            // Seeds the select list with the fixed fields, so the query is valid even when no
            // extra fields are passed.
            string sVariableFieldString = sListItemByNameSelectFields;

            // Both a null and an empty collection leave the fixed list unchanged. For example,
            // {"nvarchar1", "int1"} produces the fixed fields followed by ", nvarchar1, int1".
            // Entries are inserted exactly as given, so each must already be a valid column name
            // for the joined tables.
            if (sVariableFields != null)
            {
                foreach(string nextFn in sVariableFields)
                {
                    sVariableFieldString+= ", " + nextFn;                    
                }
            }

            // The two tables are joined through the WHERE clause on site, list, DirName, LeafName
            // and Level rather than on the item id. Both sides must be the current version and
            // undeleted. Rows with an empty DoclibRowId or ContentType are excluded, so only
            // document rows that belong to a list come back.
            sQuery = "SELECT " + sVariableFieldString + " from AllDocs, AllUserData where AllDocs.SiteId = @i_SiteGuid and AllDocs.ListId = @i_ListGuid and AllDocs.DirName = @i_DirName and AllDocs.LeafName = @i_LeafName and AllDocs.DoclibRowId <> '' and AllDocs.Type = 0 and AllDocs.IsCurrentVersion = 1 and AllDocs.DeleteTransactionId = 0x and AllUserData.tp_ListId = AllDocs.ListId and AllUserData.tp_SiteId = AllDocs.SiteId and AllUserData.tp_DirName = AllDocs.DirName and AllUserData.tp_LeafName = AllDocs.LeafName and AllUserData.tp_Level = AllDocs.Level and AllUserData.tp_ContentType <> '' and AllUserData.tp_IsCurrentVersion = 1 and AllUserData.tp_DeleteTransactionId = 0x ";
            sParamDeclarations = "@i_SiteGuid uniqueidentifier,@i_ListGuid uniqueidentifier,@i_DirName nvarchar(256),@i_LeafName nvarchar(128)";            
        }

        /// <summary>
        /// Same result shape as the lookup by name, but the document is located by its AllDocs Id.
        /// The user-data row is then joined through tp_Id = DoclibRowId.
        /// </summary>
        public static void GetListItemByGuid(StringCollection sVariableFields, out string sQuery, out string sParamDeclarations)
        {
            string sVariableFieldString = sListItemByGuidSelectFields;

            if (sVariableFields != null)
            {
                foreach(string nextFn in sVariableFields)
                {
                    sVariableFieldString+= ", " + nextFn;                    
                }
            }

            // Joining on DoclibRowId and Level, with both sides required to be current, ties the
            // item to the single user-data row for its current version.
            sQuery = "SELECT " + sVariableFieldString + " from AllDocs, AllUserData where AllDocs.SiteId = @i_SiteGuid and AllDocs.ListId = @i_ListGuid and AllDocs.Id = @i_ItemGuid and AllDocs.DoclibRowId <> '' and AllDocs.Type = 0 and AllDocs.IsCurrentVersion = 1 and AllDocs.DeleteTransactionId = 0x and AllUserData.tp_SiteId = AllDocs.SiteId and AllUserData.tp_ListId = AllDocs.ListId and AllUserData.tp_Id = AllDocs.DoclibRowId and AllUserData.tp_Level = AllDocs.Level and AllUserData.tp_IsCurrentVersion = 1 and AllUserData.tp_ContentType <> '' and AllUserData.tp_DeleteTransactionId = 0x";
            sParamDeclarations = "@i_SiteGuid uniqueidentifier,@i_ListGuid uniqueidentifier,@i_ItemGuid uniqueidentifier";            
        }

        /// <summary>
        /// Reads only user-data rows, so the caller must already know the item's integer row id,
        /// for example from DoclibRowId returned by an item lookup.
        /// </summary>
        public static void GetListItemVesions(StringCollection sVariableFields, out string sQuery, out string sParamDeclarations)
        {
            string sVariableFieldString = sListItemVersions;

            if (sVariableFields != null)
            {
                foreach(string nextFn in sVariableFields)
                {
                    sVariableFieldString+= ", " + nextFn;                    
                }
            }

            // The <> test returns every undeleted version except the one passed. Passing the
            // current UIVersion therefore yields the item's history. If an item has versions 512,
            // 1024 and 1536 and @i_UIVersion is 1536, two rows come back.
            sQuery = "SELECT " + sVariableFieldString + " from AllUserData where tp_SiteId = @i_SiteGuid and tp_ListId = @i_ListGuid and tp_ID = @i_DoclibRowId and tp_UIVersion <> @i_UIVersion and tp_DeleteTransactionId = 0x";
            sParamDeclarations = "@i_SiteGuid uniqueidentifier,@i_ListGuid uniqueidentifier,@i_DoclibRowId int,@i_UIVersion int";            
        }

        /// <summary>
        /// Like the history query, but it uses equality on tp_UIVersion, so it returns at most the
        /// rows for that single version.
        /// </summary>
        public static void GetListItemVesionByUIVersion(StringCollection sVariableFields, out string sQuery, out string sParamDeclarations)
        {
            string sVariableFieldString = sListItemVersionByUIVersion;

            if (sVariableFields != null)
            {
                foreach(string nextFn in sVariableFields)
                {
                    sVariableFieldString+= ", " + nextFn;                    
                }
            }

            sQuery = "SELECT " + sVariableFieldString + " from AllUserData where tp_SiteId = @i_SiteGuid and tp_ListId = @i_ListGuid and tp_ID = @i_DoclibRowId and tp_UIVersion = @i_UIVersion and tp_DeleteTransactionId = 0x";
            sParamDeclarations = "@i_SiteGuid uniqueidentifier,@i_ListGuid uniqueidentifier,@i_DoclibRowId int,@i_UIVersion int";            
        }

        public static void GetListItemVesionByUIVersionString(StringCollection sVariableFields, out string sQuery, out string sParamDeclarations)
        {
            string sVariableFieldString = sListItemVersionByUIVersionString;

            if (sVariableFields != null)
            {
                foreach (string nextFn in sVariableFields)
                {
                    sVariableFieldString += ", " + nextFn;
                }
            }

            sQuery = "SELECT " + sVariableFieldString + " from AllUserData where tp_SiteId = @i_SiteGuid and tp_ListId = @i_ListGuid and tp_ID = @i_DoclibRowId and tp_UIVersionString = @i_UIVersionString and tp_DeleteTransactionId = 0x";
            sParamDeclarations = "@i_SiteGuid uniqueidentifier,@i_ListGuid uniqueidentifier,@i_DoclibRowId int,@i_UIVersionString nvarchar(128)";
        }
        
        /// <summary>
        /// Lists every current, undeleted document directly in one folder path. Extra columns are
        /// appended in the same way as the single-item lookups.
        /// </summary>
        public static void GetListItems(StringCollection sVariableFields, out string sQuery, out string sParamDeclarations)
        {
            string sVariableFieldString = sListItemsSelectFields;

            if (sVariableFields != null)
            {
                foreach(string nextFn in sVariableFields)
                {
                    sVariableFieldString+= ", " + nextFn;                    
                }
            }

            // There is no LeafName filter, so all documents in DirName match. The join also
            // requires tp_UIVersion = AllDocs.UIVersion, which pairs each document with the
            // user-data row of its own current version rather than with every stored version.
            sQuery = "SELECT " + sVariableFieldString + " from AllDocs, AllUserData where AllDocs.SiteId = @i_SiteGuid and AllDocs.ListId = @i_ListGuid and AllDocs.DirName = @i_DirName and AllDocs.DoclibRowId <> '' and AllDocs.Type = 0 and AllDocs.IsCurrentVersion = 1 and AllDocs.DeleteTransactionId = 0x and AllUserData.tp_SiteId = AllDocs.SiteId and AllUserData.tp_ListId = AllDocs.ListId and AllUserData.tp_Id = AllDocs.DoclibRowId and AllUserData.tp_DirName = AllDocs.DirName and AllUserData.tp_Level = AllDocs.Level and AllUserData.tp_UIVersion = AllDocs.UIVersion and AllUserData.tp_ContentType <> '' and AllUserData.tp_DeleteTransactionId = 0x";
            sParamDeclarations = "@i_SiteGuid uniqueidentifier,@i_ListGuid uniqueidentifier,@i_DirName nvarchar(256)";
        }
        #endregion List Item

        #region Folder

        /// <summary>
        /// Reads a folder's own AllDocs row by Id. Type = 1 selects folder rows, as in the other
        /// folder queries, while the document and item queries use Type = 0. No user-data columns
        /// are joined in.
        /// </summary>
        public static void GetFolderAsListItem(out string sQuery, out string sParamDeclarations)
        {
            sQuery = "SELECT " + sFolderAsListItemSelectFields + " from Alldocs where SiteId = @i_SiteGuid and ListId = @i_ListGuid and ID = @i_FolderGuid and DoclibRowId <> '' and Type = 1 and DeleteTransactionId = 0x";
            sParamDeclarations = "@i_SiteGuid uniqueidentifier,@i_ListGuid uniqueidentifier,@i_FolderGuid uniqueidentifier";
        }

        /// <summary>
        /// Returns a folder found by path and name. It adds ParentScopeId, the ScopeId of that
        /// folder's parent, which sSubFolderSelectFields expects as its last column.
        /// </summary>
        public static void GetSubFolder(out string sQuery, out string sParamDeclarations)
        {
            // The innermost subquery finds the folder's ParentId, and the middle select reads that
            // parent's ScopeId as ParentScope.ParentScopeId. The outer FROM cross-joins the folder
            // row with that one-row table. If the parent cannot be found, the derived table is
            // empty and no row is returned. If the inner subquery matches several rows, the server
            // raises an error because it is compared with =. The tabs and padding inside the
            // string are only whitespace in the SQL.
            sQuery = "SELECT " + sSubFolderSelectFields + " from Alldocs, (select ScopeId ParentScopeId from Alldocs                  where Id = (SELECT ParentId from Alldocs \t\t\t\t                where SiteId = @i_SiteGuid                              and ListId = @i_ListGuid \t\t\t\t\t\t        and DirName = @i_DirName \t\t        \t\t\t\tand LeafName = @i_LeafName and Type = 1 \t\t\t\t                and DeleteTransactionId = 0x)                ) As ParentScope where SiteId = @i_SiteGuid and ListId = @i_ListGuid and DirName = @i_DirName and LeafName = @i_LeafName and Type = 1 and DeleteTransactionId = 0x ";
            sParamDeclarations = "@i_SiteGuid uniqueidentifier,@i_ListGuid uniqueidentifier,@i_DirName nvarchar(256),@i_LeafName nvarchar(128)";
        }

		public static void GetSubFolderbyId(out string sQuery, out string sParamDeclarations)
        {
            sQuery = "SELECT " + sSubFolderSelectFields + " from Alldocs, (select ScopeId ParentScopeId from Alldocs                  where Id = (SELECT ParentId from Alldocs \t\t\t\t                where SiteId = @i_SiteGuid                              and ListId = @i_ListGuid \t\t\t\t\t\t        and Id = @i_FolderGuid and Type = 1 \t\t\t\t                and DeleteTransactionId = 0x)                ) As ParentScope where SiteId = @i_SiteGuid and ListId = @i_ListGuid and Id = @i_FolderGuid and Type = 1 and DeleteTransactionId = 0x ";
            sParamDeclarations = "@i_SiteGuid uniqueidentifier,@i_ListGuid uniqueidentifier,@i_FolderGuid uniqueidentifier";
        }


        /// <summary>
        /// Returns the direct child folders of one folder by matching ParentId. The result does not
        /// include ParentScopeId, because there is no derived parent-scope table here.
        /// </summary>
        public static void GetSubFolders(out string sQuery, out string sParamDeclarations)
        {
            sQuery = "SELECT " + sSubFoldersSelectFields + " from Alldocs where SiteId = @i_SiteGuid and ListId = @i_ListGuid and ParentId = @i_FolderGuid and DoclibRowId <> '' and Type = 1 and DeleteTransactionId = 0x";
            sParamDeclarations = "@i_SiteGuid uniqueidentifier,@i_ListGuid uniqueidentifier,@i_FolderGuid uniqueidentifier";
        }

        public static void GetLists(out string sQuery, out string sParamDeclarations)
        {
            sQuery = "SELECT " + sListsSelectFields + " from AllLists, Perms where tp_WebId = @i_WebGuid and tp_DeleteTransactionId = 0x and tp_ScopeId = Perms.ScopeId and Perms.SiteId = @i_SiteGuid";
            sParamDeclarations = "@i_WebGuid uniqueidentifier,@i_SiteGuid uniqueidentifier";
        }

        /// <summary>
        /// Same join as the list of lists, narrowed to one title. The title is compared with =, so
        /// the caller must pass the exact stored title; every undeleted list with that title in the
        /// web is returned.
        /// </summary>
        public static void GetListByName(out string sQuery, out string sParamDeclarations)
        {
            sQuery = "SELECT " + sListByNameSelectFields + " from AllLists, Perms where tp_WebId = @i_WebGuid and tp_Title = @i_ListTitle and Perms.SiteId = @i_SiteGuid and tp_ScopeId = Perms.ScopeId and tp_DeleteTransactionId = 0x ";
            sParamDeclarations = "@i_WebGuid uniqueidentifier,@i_SiteGuid uniqueidentifier,@i_ListTitle nvarchar(256)";
        }

        public static void GetListAsFolder(out string sQuery, out string sParamDeclarations)
        {
            sQuery = "SELECT " + sListAsFolderSelectFields + " from Alldocs where SiteId = @i_SiteGuid and ListId = @i_ListGuid and Id = @i_RootFolderGuid and DeleteTransactionId = 0x";
            sParamDeclarations = "@i_SiteGuid uniqueidentifier,@i_ListGuid uniqueidentifier,@i_RootFolderGuid uniqueidentifier";
        }

        /// <summary>
        /// Reads rows from the WebParts table for one list. Only rows with a non-empty
        /// tp_BaseViewID and tp_Deleted = 0 are kept.
        /// </summary>
        public static void GetViews(out string sQuery, out string sParamDeclarations)
        {
            sQuery = "SELECT " + sViewsSelectFields + " from WebParts  where tp_SiteId = @i_SiteGuid and tp_ListId = @i_ListGuid and tp_BaseViewID <> '' and tp_Deleted = 0";
            sParamDeclarations = "@i_SiteGuid uniqueidentifier,@i_ListGuid uniqueidentifier";
        }

        #endregion Folder

        #region Web

        public static void GetWebBySiteRelativeUrl(out string sQuery, out string sParamDeclarations)
        {
            sQuery = "SELECT " + sWebBySiteRelativeUrlSelectFields + " from Webs, Perms where Webs.SiteId = @i_SiteGuid and Webs.FullUrl = @i_FullUrl and Perms.SiteId = Webs.SiteId and Perms.ScopeId = Webs.ScopeId";
            sParamDeclarations = "@i_SiteGuid uniqueidentifier,@i_FullUrl nvarchar(256)";
        }

        /// <summary>
        /// Returns the Id, URL, parent and template of every web in a site. Callers can rebuild the
        /// hierarchy from ParentWebId.
        /// </summary>
        public static void GetWebs(out string sQuery, out string sParamDeclarations)
        {
            sQuery = "SELECT " + sWebsSelectFields + " from Webs where Webs.SiteId = @i_SiteGuid ";
            sParamDeclarations = "@i_SiteGuid uniqueidentifier";
        }

        /// <summary>
        /// Lists the Type = 0 document rows stored directly under one folder path of a web, using
        /// AllDocs columns only.
        /// </summary>
        public static void GetWebMetaData(out string sQuery, out string sParamDeclarations)
        {
            sQuery = "SELECT " + sWebMetaDataSelectFields + " from Alldocs where SiteId = @i_SiteGuid and WebId =  @i_WebGuid and DirName = @i_DirName and Type = 0 and DeleteTransactionId = 0x";
            sParamDeclarations = "@i_SiteGuid uniqueidentifier,@i_WebGuid uniqueidentifier,@i_DirName nvarchar(256)";
        }

        #endregion Web

        #region Site

        /// <summary>
        /// Looks up one site by its server-relative path. The path is matched exactly within one
        /// application id. Objects is joined through SiteMap.DatabaseId to add Objects.Name to the
        /// row.
        /// </summary>
        public static void GetSiteByServerRelativeUrl(out string sQuery, out string sParamDeclarations)
        {
            sQuery = "SELECT " + sSiteByServerRelativeUrlSelectFields + " from SiteMap, Objects where SiteMap.ApplicationId = @i_VirtualServerGuid and SiteMap.Path = @i_SiteUrl and Objects.Id = SiteMap.DatabaseId";
            sParamDeclarations = "@i_VirtualServerGuid uniqueidentifier,@i_SiteUrl nvarchar(256)";
        }

        /// <summary>
        /// Same join and columns as the lookup by URL, without the path filter, so every site of
        /// the application is returned.
        /// </summary>
        public static void GetSites(out string sQuery, out string sParamDeclarations)
        {
            sQuery = "SELECT " + sSitesSelectFields + " from SiteMap, Objects where SiteMap.ApplicationId = @i_VirtualServerGuid and Objects.Id = SiteMap.DatabaseId";
            sParamDeclarations = "@i_VirtualServerGuid uniqueidentifier";
        }

        #endregion Site

        #region Workflow

		/// <summary>
		/// Returns every column of WorkflowAssociation, so the result shape follows the table
		/// definition rather than a field list in this class.
		/// </summary>
		public static void GetWorkflows(out string sQuery, out string sParamDeclarations)
        {
            // The list is found by title through a scalar subquery. If no undeleted list has that
            // title, the comparison matches nothing and no rows return. If several undeleted lists
            // share the title, the server raises an error.
            sQuery = "SELECT * from WorkflowAssociation where SiteId = @i_SiteGuid and ListId = (select tp_ID from AllLists where tp_Title = @i_ListTitle and tp_DeleteTransactionId = 0x)";
            sParamDeclarations = "@i_SiteGuid uniqueidentifier,@i_ListTitle nvarchar(256)";
        }


        #endregion Workflow

        #endregion Query Templates

        #region Query Field Templates

        #region Folder
        /// <summary>
        /// This public field list is not used by any query method shown here. The three aliases
        /// below copy its value when the class initializes.
        /// </summary>
        public static String sQueryGetListAsFolder = "Id, DirName , LeafName, DoclibRowId, Version, UIVersion, TimeLastModified, SetupPathVersion, SetupPath, SetupPathUser, VirusVendorID, VirusStatus, VirusInfo, WelcomePageUrl, WelcomePageParameters, IsCurrentVersion, Level, ParentId, ScopeId, ItemChildCount, FolderChildCount";
        /// <summary>
        /// Static initializers run in textual order, so these assignments see the string above only
        /// because it is declared first. Reassigning sQueryGetListAsFolder later does not change
        /// these three, because each holds its own reference to the original string.
        /// </summary>
        public static String sQueryGetListSubFolder = sQueryGetListAsFolder;        
        public static String sQueryGetListSubFolders = sQueryGetListAsFolder;
        public static String sQueryGetSubFolders = sQueryGetListAsFolder;
        #endregion Folder

        #region List Item
        public static String sQueryGetAllUserDataVariableFields = "";
        #endregion List Item

        #endregion Query Field Templates

        #region Query Field Selects
        #region File
        /// <summary>
        /// The field strings below are what the query methods read on every call. They are
        /// protected and not readonly, so assigning one, even from a subclass, changes all later
        /// queries that use it.
        /// </summary>
        protected static String sFileById_AllDocStreams_SelectFields = "ParentId, Size, Level";
        protected static String sFileById_AllDocVersions_SelectFields = "TimeCreated, DocFlags, Size, CheckinComment, Level, DraftOwnerId, VirusVendorID, VirusStatus, VirusInfo";
        #endregion File

        #region List Item
        /// <summary>
        /// The fixed select list for the lookup by name. It starts with [Id] and omits DirName and
        /// LeafName, which the caller already knows. Brackets quote each name. Unprefixed names are
        /// taken from AllDocs and tp_ names from AllUserData, so each name must exist in only one
        /// joined table.
        /// </summary>
        protected static String sListItemByNameSelectFields = "[Id], [DoclibRowId], [Size], [Version], [UIVersion], [DocFlags], [TimeLastModified], [ProgId], [SetupPathVersion], [SetupPath], [SetupPathUser], [CheckoutDate], [CheckoutExpires], [VersionCreatedSinceSTCheckout], [LTCheckoutUserId], [VirusVendorID], [VirusStatus], [VirusInfo], [WelcomePageUrl], [WelcomePageParameters], [IsCurrentVersion], [Level], [CheckinComment], [AuditFlags], [InheritAuditFlags], [DraftOwnerId], [UIVersionString], [ParentId], [HasStream], [ScopeId], [IsCheckoutToLocal], [CtoOffset], [Extension], [ExtensionForFile], [tp_RowOrdinal], [tp_Author], [tp_Editor], [tp_Modified], [tp_Created], [tp_Ordering], [tp_ThreadIndex], [tp_HasAttachment], [tp_ModerationStatus], [tp_IsCurrent], [tp_ItemOrder], [tp_InstanceID], [tp_GUID], [tp_CopySource], [tp_HasCopyDestinations], [tp_Size], [tp_WorkflowVersion], [tp_WorkflowInstanceID], [tp_ContentType], [tp_ContentTypeId], [tp_Level], [tp_IsCurrentVersion], [tp_UIVersion], [tp_CalculatedVersion], [tp_UIVersionString], [tp_DraftOwnerId], [tp_CheckoutUserId]";
        
        /// <summary>
        /// Mirrors the by-name list with [Id] swapped for [DirName] and [LeafName], since the by-Id
        /// lookup already has the Id but not the path.
        /// </summary>
        protected static String sListItemByGuidSelectFields = "[DirName], [LeafName], [DoclibRowId], [Size], [Version], [UIVersion], [DocFlags], [TimeLastModified], [ProgId], [SetupPathVersion], [SetupPath], [SetupPathUser], [CheckoutDate], [CheckoutExpires], [VersionCreatedSinceSTCheckout], [LTCheckoutUserId], [VirusVendorID], [VirusStatus], [VirusInfo], [WelcomePageUrl], [WelcomePageParameters], [IsCurrentVersion], [Level], [CheckinComment], [AuditFlags], [InheritAuditFlags], [DraftOwnerId], [UIVersionString], [ParentId], [HasStream], [ScopeId], [IsCheckoutToLocal], [CtoOffset], [Extension], [ExtensionForFile], [tp_RowOrdinal], [tp_Author], [tp_Editor], [tp_Modified], [tp_Created], [tp_Ordering], [tp_ThreadIndex], [tp_HasAttachment], [tp_ModerationStatus], [tp_Size], [tp_IsCurrent], [tp_ItemOrder], [tp_InstanceID], [tp_GUID], [tp_CopySource], [tp_HasCopyDestinations], [tp_WorkflowVersion], [tp_WorkflowInstanceID], [tp_ContentType], [tp_ContentTypeId], [tp_Level], [tp_IsCurrentVersion], [tp_UIVersion], [tp_CalculatedVersion], [tp_UIVersionString], [tp_DraftOwnerId], [tp_CheckoutUserId]";
        
        /// <summary>
        /// Contains only tp_ columns, because the three version queries read AllUserData alone. The
        /// three version lists hold the same names, so their result columns line up.
        /// </summary>
        protected static String sListItemVersions = "[tp_RowOrdinal], [tp_Author], [tp_Editor], [tp_Modified], [tp_Created], [tp_Ordering], [tp_ThreadIndex], [tp_HasAttachment], [tp_ModerationStatus], [tp_IsCurrent], [tp_ItemOrder], [tp_InstanceID], [tp_GUID], [tp_CopySource], [tp_HasCopyDestinations], [tp_Size], [tp_WorkflowVersion], [tp_WorkflowInstanceID], [tp_ContentType], [tp_ContentTypeId], [tp_Level], [tp_IsCurrentVersion], [tp_UIVersion], [tp_CalculatedVersion], [tp_UIVersionString], [tp_DraftOwnerId], [tp_CheckoutUserId]";
        
        protected static String sListItemVersionByUIVersion = "[tp_RowOrdinal], [tp_Author], [tp_Editor], [tp_Modified], [tp_Created], [tp_Ordering], [tp_ThreadIndex], [tp_HasAttachment], [tp_ModerationStatus], [tp_IsCurrent], [tp_ItemOrder], [tp_InstanceID], [tp_GUID], [tp_CopySource], [tp_HasCopyDestinations], [tp_Size], [tp_WorkflowVersion], [tp_WorkflowInstanceID], [tp_ContentType], [tp_ContentTypeId], [tp_Level], [tp_IsCurrentVersion], [tp_UIVersion], [tp_CalculatedVersion], [tp_UIVersionString], [tp_DraftOwnerId], [tp_CheckoutUserId]";

        protected static String sListItemVersionByUIVersionString = "[tp_RowOrdinal], [tp_Author], [tp_Editor], [tp_Modified], [tp_Created], [tp_Ordering], [tp_ThreadIndex], [tp_HasAttachment], [tp_ModerationStatus], [tp_IsCurrent], [tp_ItemOrder], [tp_InstanceID], [tp_GUID], [tp_CopySource], [tp_HasCopyDestinations], [tp_Size], [tp_WorkflowVersion], [tp_WorkflowInstanceID], [tp_ContentType], [tp_ContentTypeId], [tp_Level], [tp_IsCurrentVersion], [tp_UIVersion], [tp_CalculatedVersion], [tp_UIVersionString], [tp_DraftOwnerId], [tp_CheckoutUserId]";

		/// <summary>
		/// Includes [Id], [DirName] and [LeafName] together, because a folder listing must identify
		/// every row it returns.
		/// </summary>
		protected static String sListItemsSelectFields = "[Id], [DirName], [LeafName], [DoclibRowId], [Size], [Version], [UIVersion], [DocFlags], [TimeLastModified], [ProgId], [SetupPathVersion], [SetupPath], [SetupPathUser], [CheckoutDate], [CheckoutExpires], [VersionCreatedSinceSTCheckout], [LTCheckoutUserId], [VirusVendorID], [VirusStatus], [VirusInfo], [WelcomePageUrl], [WelcomePageParameters], [IsCurrentVersion], [Level], [CheckinComment], [AuditFlags], [InheritAuditFlags], [DraftOwnerId], [UIVersionString], [ParentId], [HasStream], [ScopeId], [IsCheckoutToLocal], [CtoOffset], [Extension], [ExtensionForFile], [tp_RowOrdinal], [tp_Author], [tp_Editor], [tp_Modified], [tp_Created], [tp_Ordering], [tp_ThreadIndex], [tp_HasAttachment], [tp_ModerationStatus], [tp_IsCurrent], [tp_ItemOrder], [tp_InstanceID], [tp_GUID], [tp_CopySource], [tp_HasCopyDestinations], [tp_Size], [tp_WorkflowVersion], [tp_WorkflowInstanceID], [tp_ContentType], [tp_ContentTypeId], [tp_Level], [tp_IsCurrentVersion], [tp_UIVersion], [tp_CalculatedVersion], [tp_UIVersionString], [tp_DraftOwnerId], [tp_CheckoutUserId]";
        #endregion List Item

        #region Folder
        /// <summary>
        /// Contains only AllDocs columns, matching the single-table folder-as-item query.
        /// </summary>
        protected static String sFolderAsListItemSelectFields = "[Id], [DirName], [LeafName], [DoclibRowId], [Size], [Version], [UIVersion], [DocFlags], [TimeLastModified], [ProgId], [SetupPathVersion], [SetupPath], [SetupPathUser], [CheckoutDate], [CheckoutExpires], [VersionCreatedSinceSTCheckout], [LTCheckoutUserId], [VirusVendorID], [VirusStatus], [VirusInfo], [WelcomePageUrl], [WelcomePageParameters], [IsCurrentVersion], [Level], [CheckinComment], [AuditFlags], [InheritAuditFlags], [DraftOwnerId], [UIVersionString], [ParentId], [HasStream], [ScopeId], [IsCheckoutToLocal], [CtoOffset], [Extension], [ExtensionForFile]";
        /// <summary>
        /// Ends with ParentScopeId, which exists only in the ParentScope derived table. This list
        /// therefore works only with queries that build that table, as GetSubFolder and
        /// GetSubFolderbyId do.
        /// </summary>
        protected static String sSubFolderSelectFields = "Id, DirName , LeafName, DoclibRowId, Version, UIVersion, TimeLastModified, SetupPathVersion, SetupPath, SetupPathUser, VirusVendorID, VirusStatus, VirusInfo, WelcomePageUrl, WelcomePageParameters, IsCurrentVersion, Level, ParentId, ScopeId, ItemChildCount, FolderChildCount, ParentScopeId";
        protected static String sSubFolderbyIdSelectFields = "Id, DirName , LeafName, DoclibRowId, Version, UIVersion, TimeLastModified, SetupPathVersion, SetupPath, SetupPathUser, VirusVendorID, VirusStatus, VirusInfo, WelcomePageUrl, WelcomePageParameters, IsCurrentVersion, Level, ParentId, ScopeId, ItemChildCount, FolderChildCount, ParentScopeId";
        protected static String sSubFoldersSelectFields = "Id, DirName , LeafName, DoclibRowId, Version, UIVersion, TimeLastModified, SetupPathVersion, SetupPath, SetupPathUser, VirusVendorID, VirusStatus, VirusInfo, WelcomePageUrl, WelcomePageParameters, IsCurrentVersion, Level, ParentId, ScopeId, ItemChildCount, FolderChildCount";
        /// <summary>
        /// Includes AnonymousPermMask, which comes from the Perms join in GetLists and
        /// GetListByName, so this list fails against AllLists alone.
        /// </summary>
        protected static String sListsSelectFields = "tp_Id, tp_Title, tp_Version, tp_Author, tp_BaseType, tp_FeatureId, tp_ServerTemplate, tp_RootFolder, tp_Template, tp_ImageUrl, tp_ReadSecurity, tp_WriteSecurity, tp_Subscribed, tp_Direction, tp_Flags, tp_ItemCount, tp_Description, tp_EmailInsertsFolder, tp_EmailAlias, tp_ScopeId, tp_HasFGP, tp_HasInternalFGP, tp_EventSinkAssembly, tp_EventSinkClass, tp_EventSinkData, tp_MaxRowOrdinal, tp_Fields, tp_ContentTypes, tp_AuditFlags, tp_InheritAuditFlags, tp_SendToLocation, tp_MaxMajorVersionCount, tp_MaxMajorwithMinorVersionCount, tp_DefaultWorkFlowId, tp_ContentTypes, tp_DefaultWorkFlowId, AnonymousPermMask, tp_Modified, tp_Created, tp_ThumbnailSize, tp_WebImageHeight, tp_WebImageWidth";
        protected static String sListByNameSelectFields = "tp_Id, tp_Version, tp_Author, tp_BaseType, tp_FeatureId, tp_ServerTemplate, tp_RootFolder, tp_Template, tp_ImageUrl, tp_ReadSecurity, tp_WriteSecurity, tp_Subscribed, tp_Direction, tp_Flags, tp_ItemCount, tp_Description, tp_EmailInsertsFolder, tp_EmailAlias, tp_ScopeId, tp_HasFGP, tp_HasInternalFGP, tp_EventSinkAssembly, tp_EventSinkClass, tp_EventSinkData, tp_MaxRowOrdinal, tp_Fields, tp_ContentTypes, tp_AuditFlags, tp_InheritAuditFlags, tp_SendToLocation, tp_MaxMajorVersionCount, tp_MaxMajorwithMinorVersionCount, tp_DefaultWorkFlowId, tp_ContentTypes, tp_DefaultWorkFlowId, AnonymousPermMask, tp_Modified, tp_Created, tp_ThumbnailSize, tp_WebImageHeight, tp_WebImageWidth";
        protected static String sListAsFolderSelectFields = "Id, DirName , LeafName, DoclibRowId, Version, UIVersion, TimeLastModified, SetupPathVersion, SetupPath, SetupPathUser, VirusVendorID, VirusStatus, VirusInfo, WelcomePageUrl, WelcomePageParameters, IsCurrentVersion, Level, ParentId, ScopeId, ItemChildCount, FolderChildCount";
        protected static String sViewsSelectFields = "[tp_ID], [tp_Type],[tp_Flags],[tp_BaseViewID],[tp_DisplayName],[tp_Version],[tp_PageUrlID],[tp_PartOrder],[tp_ZoneID],[tp_IsIncluded],[tp_FrameState],[tp_View],[tp_WebPartTypeId],[tp_AllUsersProperties],[tp_PerUserProperties],[tp_Cache],[tp_UserID],[tp_Source],[tp_CreationTime],[tp_Size],[tp_Level],[tp_Deleted],[tp_HasFGP],[tp_ContentTypeId]";
        #endregion Folder

        #region Web
        /// <summary>
        /// Webs.Id, Webs.ScopeId and Perms.AnonymousPermMask are qualified with table names,
        /// because the query joins Webs with Perms and ScopeId exists on both sides of the join.
        /// </summary>
        protected static String sWebBySiteRelativeUrlSelectFields = "Webs.Id, FullUrl, ParentWebId, ProductVersion, TemplateVersion, FirstUniqueAncestorWebId, Author, Title, Description, Webs.ScopeId, DefTheme, AlternateCSSUrl, CustomizedCss, CustomJSUrl, AlternateHeaderUrl, DayLastAccessed, WebTemplate, Language, Locale, TimeZone, Time24, CalendarType, AdjustHijriDays, ProvisionConfig, Flags, Collation, RequestAccessEmail, MasterUrl, CustomMasterUrl, SiteLogoUrl, SiteLogoDescription, AltCalendarType, CalendarViewOptions, WorkDays, WorkDayStartHour, WorkDayEndHour, EmailEnabled, Perms.AnonymousPermMask";
        protected static String sWebsSelectFields = "Webs.Id, FullUrl, ParentWebId, WebTemplate";
        protected static String sWebMetaDataSelectFields = "[Id], [DirName], [LeafName], [DoclibRowId], [Size], [Version], [UIVersion], [DocFlags], [TimeLastModified], [ProgId], [SetupPathVersion], [SetupPath], [SetupPathUser], [CheckoutDate], [CheckoutExpires], [VersionCreatedSinceSTCheckout], [LTCheckoutUserId], [VirusVendorID], [VirusStatus], [VirusInfo], [WelcomePageUrl], [WelcomePageParameters], [IsCurrentVersion], [Level], [CheckinComment], [AuditFlags], [InheritAuditFlags], [DraftOwnerId], [UIVersionString], [ParentId], [HasStream], [ScopeId], [IsCheckoutToLocal], [CtoOffset], [Extension], [ExtensionForFile]";
        #endregion Web

        #region Site
        /// <summary>
        /// Every column is qualified with SiteMap or Objects, because both site queries join those
        /// two tables.
        /// </summary>
        protected static String sSiteByServerRelativeUrlSelectFields = "SiteMap.Id, SiteMap.Path, SiteMap.RedirectUrl, SiteMap.HostHeaderIsSiteName, Objects.Name";
        /// <summary>
        /// Copies the reference at initialization, so both site queries return the same columns in
        /// the same order, and one reader can handle either result.
        /// </summary>
        protected static String sSitesSelectFields = sSiteByServerRelativeUrlSelectFields;
        #endregion Site

        #region Workflow
        #endregion Workflow
	    
        #endregion Query Field Selects
    }
}
