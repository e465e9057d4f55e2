/*
 * Builds parameterized T-SQL select statements as plain text for reading a content database
 * directly. Static field strings hold comma-separated column lists, and each Get method joins one
 * of them with a from/where clause. Each Get method returns two strings through out parameters:
 * the query, and a comma-separated declaration of the @i_ parameters it references. The methods
 * take no input and read no state, so every call returns the same pair. The caller must bind a
 * value for every declared parameter before running the query.
 */
namespace SPDirectDip
{
    using System;
    using System.Data.SqlClient;
    using SPSQLConnection;

    internal class CDirectAccessQuery
    {
        /// <summary>
        /// Bare column list with no select keyword or from clause; a caller has to supply both
        /// around it.
        /// </summary>
        public static string sQueryGetListAsFolder = "Id, DirName " + ", LeafName" + ", DoclibRowId" + 
                                                            ", Version" + ", UIVersion" + ", TimeLastModified"  +
                                                            ", SetupPath" + ", VirusVendorID" + 
                                                            ", VirusStatus" + ", VirusInfo" ;

        /// <summary>
        /// Same text as sQueryGetListAsFolder, kept as a separate string.
        /// </summary>
        public static string sQueryGetListSubFolder = "Id, DirName " + ", LeafName" + ", DoclibRowId" + 
                                                            ", Version" + ", UIVersion" + ", TimeLastModified"  +
                                                            ", SetupPath" + ", VirusVendorID" + 
                                                            ", VirusStatus" + ", VirusInfo" ;

        /// <summary>
        /// Static initializers run in textual order, so this alias must stay below
        /// sQueryGetListSubFolder; placed above it, the alias would read null.
        /// </summary>
        public static string sQueryGetListSubFolders = sQueryGetListSubFolder;
        /// <summary>
        /// Alias of sQueryGetListAsFolder, so it depends on the same declaration-order rule as the
        /// alias above.
        /// </summary>
        public static string sQueryGetSubFolders = sQueryGetListAsFolder;
        public static string sQueryGetSubFolder = sQueryGetListAsFolder;

        public static string sQueryGetAllUserDataVariableFields = "";

        /// <summary>
        /// Compared with the folder lists above, this drops Version and adds Size, DocFlags and
        /// Extension.
        /// </summary>
        public static string sQueryGetAttachments = "Id, DirName" + ", LeafName" + ", DoclibRowId" + 
                                                            ", Size" + ", UIVersion" + ", DocFlags"  +
                                                            ", TimeLastModified" + ", SetupPath" + 
                                                            ", VirusVendorID" + ", VirusStatus" + ", VirusInfo" +
                                                            ", Extension";
        
        /// <summary>
        /// Same columns in the same order as sQueryGetAttachments.
        /// </summary>
        public static string sQueryGetListItem = "Id, DirName" + ", LeafName" + ", DoclibRowId" + 
                                                            ", Size" + ", UIVersion" + ", DocFlags"  +
                                                            ", TimeLastModified" +
                                                            ", SetupPath" + ", VirusVendorID" + 
                                                            ", VirusStatus" + ", VirusInfo" + ", Extension";
        
        public static string sQueryGetListItems = sQueryGetListItem;

        /// <summary>
        /// Same text as sListsSelectFields, so GetListByName and GetLists return rows of identical
        /// shape.
        /// </summary>
        protected static string sListByNameSelectFields = "tp_Id, tp_Title, tp_Version, tp_Author, tp_BaseType, tp_ServerTemplate, tp_RootFolder, tp_Template, tp_ImageUrl, tp_ReadSecurity, "
                                                            + "tp_WriteSecurity, tp_AnonymousPermMask, tp_Subscribed, tp_Direction, tp_Flags, tp_ItemCount, "
                                                            + "tp_Description, tp_EmailInsertsFolder, tp_EventSinkAssembly, tp_EventSinkClass, tp_EventSinkData, "
                                                            + "tp_Fields, tp_Modified, tp_Created, tp_ThumbnailSize, tp_WebImageHeight, tp_WebImageWidth";

        protected static string sListsSelectFields          = "tp_Id, tp_Title, tp_Version, tp_Author, tp_BaseType, tp_ServerTemplate, tp_RootFolder, tp_Template, tp_ImageUrl, tp_ReadSecurity, "
                                                            + "tp_WriteSecurity, tp_AnonymousPermMask, tp_Subscribed, tp_Direction, tp_Flags, tp_ItemCount, "
                                                            + "tp_Description, tp_EmailInsertsFolder, tp_EventSinkAssembly, tp_EventSinkClass, tp_EventSinkData, "
                                                            + "tp_Fields, tp_Modified, tp_Created, tp_ThumbnailSize, tp_WebImageHeight, tp_WebImageWidth";

        /// <summary>
        /// Bracketed identifiers; unlike the other Docs lists, this one also returns WebId, ListId,
        /// Type and MetaInfoSize.
        /// </summary>
        protected static string sWebMetaDataListItemsSelectFields = "[Id], [LeafName],[WebId],[ListId],[DoclibRowId],[Type],[Size],[MetaInfoSize],[Version],[UIVersion],[DocFlags],[TimeLastModified],[SetupPath],"
                                                         + "[VirusVendorID],[VirusStatus],[VirusInfo],[Extension]";

        protected static string sSiteSelectFields =     "SiteId, UrlPath, Name";
        /// <summary>
        /// "ProductVersion = 2" is T-SQL alias syntax: every row gets the constant 2 under the name
        /// ProductVersion, and no table column is read for it.
        /// </summary>
        protected static string sWebBySiteRelativeUrlSelectFields = "Id, FullUrl, ParentWebId, ProductVersion = 2, FirstUniqueAncestorWebId, Author, Title, Description, " +
        "DefTheme, AlternateCSSUrl, CustomJSUrl, AlternateHeaderUrl, DayLastAccessed, WebTemplate, Language, Locale, TimeZone, Time24, CalendarType, AdjustHijriDays, ProvisionConfig, Flags, Collation, RequestAccessEmail, EmailEnabled, AnonymousPermMask"  ;
        protected static string sWebsSelectFields =     "Id, FullUrl, ParentWebId, WebTemplate"  ;

        protected static string sFolderAsListItemSelectFields 
            = "Id, DirName" + ", LeafName" + ", DoclibRowId" + ", Size" + ", UIVersion" + ", DocFlags"  +
                ", TimeLastModified" + ", SetupPath" + ", VirusVendorID" + 
                ", VirusStatus" + ", VirusInfo" + ", Extension";

        /// <summary>
        /// Same columns as sQueryGetListAsFolder except that Id is left out, so GetListAsFolder
        /// rows carry no Id.
        /// </summary>
        protected static string sListAsFolder = "DirName " + ", LeafName" 
            + ", DoclibRowId" + ", Version" + ", UIVersion" + ", TimeLastModified" 
            + ", SetupPath" + ", VirusVendorID" + ", VirusStatus" + ", VirusInfo" ;


        public static void GetListByName(
            out string sQuery ,
            out string sParamDeclarations 
            )
        {
            // The title is matched by equality, so case sensitivity follows the column's
            // collation.
            sQuery = "select " + sListByNameSelectFields + " from Lists where tp_WebId = @i_WebGuid and tp_Title = @i_ListTitle";
            sParamDeclarations = "@i_WebGuid uniqueidentifier,@i_ListTitle nvarchar(256)";
        }

        public static void GetLists(
            out string sQuery ,
            out string sParamDeclarations 
            )
        {
            // Filtered on the web alone, so this returns every list row whose tp_WebId matches,
            // and none when the web has no lists.
            sQuery = "select " + sListsSelectFields + " from Lists where tp_WebId = @i_WebGuid";
            sParamDeclarations = "@i_WebGuid uniqueidentifier";
        }

        public static void GetWebMetaDataListItems(
            out string sQuery ,
            out string sParamDeclarations 
            )
        {
            // Only rows with Type = 0 directly under @i_DirName in the given web are returned;
            // rows in deeper folders are not included.
            sQuery = "select " + sWebMetaDataListItemsSelectFields + " from Docs where WebId =  @i_WebGuid and DirName = @i_DirName and Type = 0 ";
            sParamDeclarations = "@i_WebGuid uniqueidentifier,@i_DirName nvarchar(256)";
        }

        public static void GetSite(
            out string sQuery ,
            out string sParamDeclarations 
            )
        {
            // With the inner join, a site is returned only if its DatabaseId has a Databases row
            // with the requested VirtualServerId.
            sQuery = "select " + sSiteSelectFields 
                + " FROM Sites INNER JOIN Databases ON Sites.DatabaseId = Databases.DatabaseId where Databases.VirtualServerId = @i_VirtualServerGuid and UrlPath = @i_Url";
            sParamDeclarations = "@i_VirtualServerGuid uniqueidentifier,@i_Url nvarchar(256)";
        }

        public static void GetSites(
            out string sQuery ,
            out string sParamDeclarations 
            )
        {
            // Same join as GetSite without the UrlPath filter, so it returns every site row linked
            // to a database under the given virtual server.
            sQuery = "select " + sSiteSelectFields
                + " FROM Sites INNER JOIN Databases ON Sites.DatabaseId = Databases.DatabaseId where Databases.VirtualServerId = @i_VirtualServerGuid";
            sParamDeclarations = "@i_VirtualServerGuid uniqueidentifier";
        }

        public static void GetWebBySiteRelativeUrl(
            out string sQuery ,
            out string sParamDeclarations 
            )
        {
            // FullUrl is matched exactly within one site, so the caller must pass the
            // site-relative form stored in the Webs table.
            sQuery = "select " + sWebBySiteRelativeUrlSelectFields 
                + " from Webs where SiteId = @i_SiteGuid and FullUrl = @i_Url";
            sParamDeclarations = "@i_SiteGuid uniqueidentifier,@i_Url nvarchar(256)";
        }

        public static void GetWebs(
            out string sQuery ,
            out string sParamDeclarations 
            )
        {
            // Unlike GetWebBySiteRelativeUrl, this returns only the four sWebsSelectFields columns
            // for each web in the site.
            sQuery = "select " + sWebsSelectFields 
                + " from Webs where SiteId = @i_SiteGuid";
            sParamDeclarations = "@i_SiteGuid uniqueidentifier";
        }


        public static void GetFolderAsListItem(
            out string sQuery ,
            out string sParamDeclarations 
            )
        {
            // The parameter declared as @i_FolderGuid is matched against the Id column, and only
            // rows with Type = 1 qualify.
            sQuery = "select " + sFolderAsListItemSelectFields 
                + " from Docs where SiteId = @i_SiteGuid and ListId = @i_ListGuid and ID = @i_FolderGuid and DoclibRowId <> '' and Type = 1";
            sParamDeclarations = "@i_SiteGuid uniqueidentifier,@i_ListGuid uniqueidentifier,@i_FolderGuid uniqueidentifier";
        }


        public static void GetListAsFolder(
            out string sQuery ,
            out string sParamDeclarations 
            )
        {
             // No Type filter is applied here, so the row is chosen only by site, list and Id.
             sQuery = "select " + sListAsFolder
                 + " from Docs where SiteId = @i_SiteGuid and ListId = @i_ListGuid and Id = @i_RootFolderGuid ";
            sParamDeclarations = "@i_SiteGuid uniqueidentifier,@i_ListGuid uniqueidentifier,@i_RootFolderGuid uniqueidentifier";
        }

        public static void GetListItems(  
            out string sQuery ,
            out string sParamDeclarations 
            )
        {
            // Comma join with the join conditions in the where clause: each qualifying Docs row
            // pairs with the UserData row whose tp_ID equals its DoclibRowId, and only rows with
            // tp_IsCurrent = 1 are kept. SELECT * returns the columns of both tables, so readers
            // must look columns up by name.
            sQuery = "SELECT * from Docs, UserData where SiteId = @i_SiteGuid and ListId = @i_ListGuid "
                + "and DirName = @i_DirName and Type = 0 and DoclibRowId <> 0 and tp_SiteId = SiteId and tp_ListId = ListId and tp_IsCurrent = 1 and tp_ID = DoclibRowId"; 
            sParamDeclarations = "@i_SiteGuid uniqueidentifier,@i_ListGuid uniqueidentifier,@i_DirName nvarchar(256)";
        }

        public static void GetListItemByName(  
            out string sQuery ,
            out string sParamDeclarations 
            )
        {
            // Adds a LeafName match to the GetListItems filter, so it returns at most the current
            // rows for one named item.
            sQuery = "SELECT * from Docs, UserData where SiteId = @i_SiteGuid and ListId = @i_ListGuid "
                + "and DirName = @i_DirName and LeafName = @i_LeafName and DoclibRowId <> 0 and Type = 0 and tp_SiteId = SiteId and tp_ListId = ListId and tp_ID = DoclibRowId and tp_IsCurrent = 1 ";
            // @i_LeafName is declared as nvarchar(128), while @i_DirName is nvarchar(256).
            sParamDeclarations = "@i_SiteGuid uniqueidentifier,@i_ListGuid uniqueidentifier,@i_DirName nvarchar(256),@i_LeafName nvarchar(128)";
        }

    }

}
