/*
 * Holds the SQL command text and the XML provider configuration used to set up and track Remote
 * BLOB Storage for SharePoint content databases. A tracking database called Simpana_SP holds four
 * tables: Databases, FrontEndWebServers, RBSConfiguration, which links the two with a status, and
 * UserInput. Templates with {0}-style slots are filled by string formatting, while those with
 * @-named slots expect bound command parameters. Databases and FrontEndWebServers must be created
 * before RBSConfiguration, because its foreign keys point at them.
 */
using System.Linq;
using Microsoft.SharePoint;

namespace DalreDex
{
    public class CVSPRBSConstants
    {
        /// <summary>
        /// {0} is the database to switch to. The if-not-exists guard applies to the create
        /// statement, so a second run skips creating the master key instead of failing because the
        /// key already exists.
        /// </summary>
        public static string c_sRbsCommand = (("use {0}\n" + "if not exists (select * from sys.symmetric_keys where name = N'##MS_DatabaseMasterKey##')\n" + "\n") + "create master key encryption by password = N'<MASTER_KEY_PASSWORD>'\n");
        /// <summary>
        /// Returns one dbid row when a database named {0} exists; an empty result means it does
        /// not.
        /// </summary>
        public static string c_sDatabasechkCommand = ("SELECT dbid FROM master.dbo.sysdatabases where name = \'{0}\'");
        /// <summary>
        /// Most templates below write this name literally in their use statements, so this field
        /// and those strings must stay in step.
        /// </summary>
        public static string c_PelvevelDBName = "Simpana_SP";
        /// <summary>
        /// {0} is the server and {1} the initial catalog; the connection uses Windows integrated
        /// authentication.
        /// </summary>
        public static string c_ConnectionString = "Data Source={0};Initial Catalog={1};Integrated Security=SSPI";
        /// <summary>
        /// Only the target database in {0} is formatted in; the column values are bound as
        /// parameters, and MinimumBlobStorageSize must fit a bigint.
        /// </summary>
        public static string c_InsertintoDatabaseTable = (((("use {0}\n" + "insert into Databases") + " ([Name], [WebApp], [MinimumBlobStorageSize], [CacheLocation])") + " values") + " (@Name, @WebApp, @MinimumBlobStorageSize, @CacheLocation);");
        /// <summary>
        /// Comparing upper() on both sides makes the match case-insensitive; a name without % or _
        /// acts like an equality test.
        /// </summary>
        public static string c_GetWebServerName = (("use Simpana_SP " + "\n") + "select Id from FrontEndWebServers where upper(Name) like upper(\'{0}\')");
        public static string c_GetDBName = ("use Simpana_SP " + "\n" + "select Id from Databases where upper(Name) like upper(\'{0}\')");
        /// <summary>
        /// Argument order is DBId for {0}, then WebServerId for {1}.
        /// </summary>
        public static string c_GetStatus = ("use Simpana_SP " + "\n" + "select Status from RBSConfiguration where DBId = {0} and WebServerId = {1}");
        /// <summary>
        /// Returns the link row's Id rather than its status, so an empty result means the
        /// database/server pair is not yet recorded.
        /// </summary>
        public static string c_GetConfStatus = ("use Simpana_SP " + "\n" + "select Id from RBSConfiguration where DBId = {0} and WebServerId = {1}");
        /// <summary>
        /// Both ids must already exist in Databases and FrontEndWebServers, or the foreign keys
        /// reject the row.
        /// </summary>
        public static string c_InsertintoRBSConf = ((((("use Simpana_SP" + "\n") 
                                                       + "insert into RBSConfiguration") 
                                                        + " ([WebServerId], [DBId], [Status])") 
                                                        + " values") + " (@WebServerId, @DBId, @Status);");
        public static string c_CreateDB = ("create database Simpana_SP");
        /// <summary>
        /// Id is an identity column starting at 1 and stepping by 1, and it is the value the
        /// select-by-name templates return.
        /// </summary>
        public static string c_CreateDatabaseTable = ("use Simpana_SP\n" 
                                                        + "create table Databases" 
                                                    + " (Id bigint Identity(1,1) NOT NULL," 
                                                    + "Name nvarchar (max) NOT NULL," 
                                                    + "WebApp nvarchar (max) NOT NULL," 
                                                    + "MinimumBlobStorageSize bigint NOT NULL," 
                                                    + "CacheLocation nvarchar (max) NOT NULL ,\n" 
                                                    + "CONSTRAINT PK_Databases_Id PRIMARY KEY CLUSTERED (Id))");
        
        public static string c_CreateFrontEndWebServers = ("use Simpana_SP\n" + "create table FrontEndWebServers" +
                                                        " (Id bigint Identity(1,1) NOT NULL," +
                                                        "Name nvarchar (max) NOT NULL, \n" +
                                                        "CONSTRAINT PK_FrontEndWebServers_Id PRIMARY KEY CLUSTERED (Id))");
        /// <summary>
        /// The two foreign keys reference the other tracking tables by their full three-part names.
        /// </summary>
        public static string c_CreateRBSConfiguration = ((("use Simpana_SP " + "\n") 
                                                            + "create table RBSConfiguration") 
                                                            + " (Id bigint Identity(1,1) NOT NULL," 
                                                            + "WebServerId bigint NOT NULL," 
                                                            + "DBId bigint NOT NULL," 
                                                            + "status smallint NOT NULL,\n" 
                                                            + "CONSTRAINT PK_RBSConfiguration_Id PRIMARY KEY (Id)," 
                                                            + " CONSTRAINT FK_Databases FOREIGN KEY (DBId) REFERENCES Simpana_SP.dbo.Databases (Id),\n" 
                                                            + "CONSTRAINT FK_WebServer FOREIGN KEY (WebServerId) " 
                                                            + "REFERENCES Simpana_SP.dbo.FrontEndWebServers (Id))");
        public static string c_AddtoFrontEndWebServers = (("use Simpana_SP" + "\n") +
                                                        "insert into FrontEndWebServers" +
                                                        " ([Name])" +
                                                        " values" +
                                                        " (@Name);");

        public static string c_CreateInputValuesTable = ("use Simpana_SP\n" + "create table UserInput" +
                                                        " (Id bigint Identity(1,1) NOT NULL," +
                                                        "DB nvarchar (max) NOT NULL," +
                                                        "CacheLocation nvarchar (max) NOT NULL," +
                                                        "WebApp nvarchar (max) NOT NULL," +
                                                        "MinBlobStorageSize bigint NOT NULL," +
                                                        "\n" + "CONSTRAINT PK_UserInput_Id PRIMARY KEY CLUSTERED (Id))");

        public static string c_InsertInputValues = (("use Simpana_SP " + "\n") +
                                                        "insert into UserInput" +
                                                        " ([DB], [CacheLocation],[WebApp],[MinBlobStorageSize])" +
                                                        " values " +
                                                        " (@DB,@CacheLocation, @WebApp, @MinimumBlobStorageSize);");

        /// <summary>
        /// Counts tables named {0} in the tracking database; 0 means the table still needs
        /// creating. {0} is normally one of the table-name fields below.
        /// </summary>
        public static string c_CheckTable = ("use Simpana_SP " + "\n" +
                                            "SELECT Count(*)" + " FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = \'{0}\'");
        /// <summary>
        /// {0} is the content database. This reads the location recorded for the blob store
        /// registered under this fixed name.
        /// </summary>
        public static string c_GetcacheLocation = ("use {0}\n" + "select [blob_store_location] from mssqlrbs_resources.rbs_internal_blob_stores where [blob_store_name] = 'CV_SP_RBS_Provider_D8E2DBDF-17BD-4A98-8425-7F6C577134B0'");
        /// <summary>
        /// Argument order is status, DBId, then WebServerId, unlike the select templates, which
        /// take DBId first.
        /// </summary>
        public static string c_UpdateStatus = (("use Simpana_SP "+ "\n" + "update RBSConfiguration" + " set status = {0}" + " where DBId = {1}") + " and WebServerId = {2}");
        /// <summary>
        /// These four names feed c_CheckTable and c_SelectStatement.
        /// </summary>
        public static string c_WebServerTable = ("FrontEndWebServers");
        public static string c_DatabasesTable = ("Databases");
        public static string c_InputValues = ("UserInput");
        public static string c_RBSConfTable = ("RBSConfiguration");
        /// <summary>
        /// {0} is a table name; every row and column of that table is returned.
        /// </summary>
        public static string c_SelectStatement = (("use Simpana_SP "+ "\n" + "Select * from {0}") + " \n");
        /// <summary>
        /// {0} is the DBId and {1} the status value; a count above 0 means at least one server row
        /// for that database has that status.
        /// </summary>
        public static string c_CheckStatusEnable = ("use Simpana_SP " + "\n" + "Select Count(*) from RBSConfiguration where DBID = {0} and status = {1}");
        public static string c_registrationfile = ("declare @configXml xml," + "\n" + "@blob_store_id smallint" + "\n" + "-- Xml config describing the blob store to be added." + "\n" + "set @configXml = N'" + "\n" + "<blob_store_config> " + "\n" + "<common> " + "\n" + " <blob_store_type> File </blob_store_type> " + "\n" + "<backend_blob_store_version> 1.0.0.0 </backend_blob_store_version> " + "\n" + "<min_provider_version_supported> 1.0.0.0 </min_provider_version_supported>" +
                                                    "<blob_store_location> {0} </blob_store_location> " + "\n" +
                                            " </common> " + "\n" +
                                            " <extended> " + "\n" +
                                            " <config_item_list> " + "\n" +
                                            " <config_item key = \"pool_capacity\" value = \"{1}\" />" + "\n" +
                                            " </config_item_list>" + "\n" +
                                            " </extended> " + "\n" +
                                            " </blob_store_config>' " + "\n" + " -- Call the SP to add a blob store." + "\n" + "execute mssqlrbs.rbs_sp_add_blob_store N'{2}', @configXml, @blob_store_id output" + "\n");
        /// <summary>
        /// {0} is joined directly to the DLL file name, so it needs a trailing separator; for
        /// example, a folder given as bin\ yields bin\RALNEREXRbsProvider.dll. The pool_capacity
        /// key declared here matches the config item set by the registration script.
        /// </summary>
        public static string c_configurationfile = "<Provider name=\"file\">" + "\n" +
                                        "<ConfigurationItem name=\"BlobStoreType\" value=\"File\"/>" + "\n" +
                                        "<ConfigurationItem name=\"DllFile\" value=\"{0}" + "RALNEREXRbsProvider.dll\"/>" + "\n" +
                                        "<ConfigurationItem name=\"ClassName\" value=\"RALNEREXRbsProviderNameSpace.RALNEREXRbsProvider\"/>" + "\n" +
                                        "<ConfigurationItem name=\"ProviderVersion\" value=\"1.0.0.0\"/>" + "\n" +
                                        "<ConfigurationItem name=\"MinSupportedBackEndStoreVersion\" value=\"1.0.0.0\"/> " + "\n" + 
                                        " <ConfigurationItem name=\"BlobStoreAbstractClassVersion\" value=\"10.50.0.0\"/>" + "\n" +
                                        "<ProviderSpecificConfigKey name=\"pool_capacity\" format=\"Number\"/>" + "\n" +
                                  "</Provider>";
        /// <summary>
        /// UserInput has no uniqueness rule on DB, so several rows, and so several sizes, can come
        /// back for one name.
        /// </summary>
        public static string c_GetMinBlobStorageSize = ("use Simpana_SP " + "\n" + "select MinBlobStorageSize from UserInput where DB = \'{0}\'");
        /// <summary>
        /// A count of 0 means no input values are stored yet for database {0}.
        /// </summary>
        public static string c_CheckDBInputValues = ("use Simpana_SP " + "\n" + "select COUNT(*) from UserInput where DB = \'{0}\' ");
    }
}
