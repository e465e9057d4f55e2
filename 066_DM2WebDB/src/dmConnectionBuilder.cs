/*
 * Abstract base for building a database connection: subclasses implement the determine methods and
 * fill the protected fields that the getters return.
 */
using System;
using System.Data.Common;
using System.Data.SqlClient;


namespace DM2WebDB
{
	public abstract class dmConnectionBuilder : dbBase
	{
		protected String identifier;
		protected String serverName;

		protected String dbName;

		protected String userId;
		protected String password;

		public abstract String determineIdentifier();


		public abstract String determineServerName();


		public abstract String determineDBName();


		public abstract String determineUserIdPwd();


		public abstract String determineConnectionString();

		public dmConnectionBuilder()
		{

		}

		/// <summary>
		/// Returns the field as stored; it stays null until a subclass assigns it.
		/// </summary>
		public String getDBName()
		{
			return dbName;
		}

		public String getIdentifier()
		{
			return identifier;
		}

	}
}
