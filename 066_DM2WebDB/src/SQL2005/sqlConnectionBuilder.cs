/*
 * Builds a SQL Server connection string from one DataRow that holds an identifier, an instance
 * name, a database name and an encrypted credential string. Each determine method reads one column
 * by name and stores the value in an inherited field. determineConnectionString calls all four
 * before formatting, so those fields are filled only after it, or the single methods, have run.
 */
using System;
using DM2WebLib;
using DM2WebLib.Utils;
using System.Data;

namespace DM2WebDB.SQL2005
{   
   internal class sqlConnectionBuilder : dmConnectionBuilder
   {
      private DataRow connectionInformation;
        
      internal sqlConnectionBuilder(DataRow connectionInformation)
      {
          this.connectionInformation = connectionInformation;        
      }
      public override string  determineIdentifier()
      {
          identifier = connectionInformation[Columns.Identifier.ToString()].ToString();
          return identifier;
      }
      
      public override string determineServerName()
      {
          serverName = connectionInformation[Columns.InstanceName.ToString()].ToString();
          return serverName;
      }

      public override string determineDBName()
      {
          dbName = connectionInformation[Columns.DBName.ToString()].ToString();
          return dbName;
      }
      
      public override string determineUserIdPwd()
      {
          string dbConnstr = connectionInformation[Columns.ConnString.ToString()].ToString();
          dmConf dm2conf = new dmConf();
          // The decrypted text must hold the user id and the password separated by a ';'.
          string conf_UNAME_PWD = dm2conf.GetDBDecryptString(dbConnstr).ToString();
          // retrieve db user & pwd from the decrypted string.
          int separator = conf_UNAME_PWD.IndexOf(';');
          // The split is made at the first ';' only, so "dbuser;ab;c" gives userId "dbuser" and
          // password "ab;c". With no ';', IndexOf returns -1 and Substring throws
          // ArgumentOutOfRangeException.
          userId = conf_UNAME_PWD.Substring(0, separator);
          password = conf_UNAME_PWD.Substring(separator + 1);

          string connectionString = string.Format("uId={0};pwd={1}", userId, password);
          return connectionString;

      }

      public override string determineConnectionString()
      {
          EvDebugDM2Wrapper ev = LogUtil.getLogger();
          ev.DebugLvl("sqlConnectionBuilder::determineConnectionString", 5,
              "Received Parameters : ");

          // These calls are made only to fill the inherited fields, and they must run before the
          // Format below reads them; the string returned by determineUserIdPwd is discarded.
          determineIdentifier();
          determineServerName();
          determineDBName();
          determineUserIdPwd();

          string connectionString = string.Format("server={0};database={1};uId={2};pwd={3};",
              serverName, dbName, userId, password);
          return connectionString;
      }

      /// <summary>
      /// Lookups use the member names as strings, so each name must match a column name in the
      /// DataRow; the numeric values are not used.
      /// </summary>
      private enum Columns
      {
         Identifier = 0,
         InstanceName,
         DBName,
         ConnString
      }    
   }
}
