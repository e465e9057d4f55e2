/*
 * Provides SQL Server data-access base classes. dbBase runs SqlCommands on connections built from
 * a connection string that a subclass supplies, and returns either concatenated XML text or a
 * filled DataSet. Each instance also holds its own key/value bag, reached through a string
 * indexer. For the log, GetSQLString turns a command into approximate T-SQL: BuildParamString and
 * the value, type and table helpers produce DECLARE/SET lines, an exec argument list, or
 * declare/insert text for table-valued parameters. dmBase adds copying another instance's bag,
 * static connection open/close helpers and XML deserialization.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Data;
using System.Reflection;
using System.Security;
using System.Xml;
using System.Xml.Serialization;
using System.Data.Common;
using System.Text;
using System.Data.SqlClient;
using DM2WebLib;

using DM2WebLib.Utils;
using System.Security.Cryptography.X509Certificates;

namespace DM2WebDB
{
    /// <summary>
    /// Abstract base whose command-running methods depend on a subclass overriding
    /// getConnectionString; the formatting and logging helpers are static and need no instance.
    /// </summary>
    public abstract class dbBase
    {

        /// <summary>
        /// Per-instance bag of values keyed by name, filled and read through the indexer, dmKeys
        /// and dmKeyValue.
        /// </summary>
        private Hashtable row;
        /// <summary>
        /// Static, so one setting applies to every instance and thread; it is read by MODULENAME
        /// and written by USE_PROCESS_NAME.
        /// </summary>
        private static bool useProcessName;
        
        internal dbBase()
        {
            row = new Hashtable();
        }

        /// <summary>
        /// The base version always throws, so readXMLFromCommand and doSelectSet fail with
        /// NotImplementedException unless a subclass overrides this.
        /// </summary>
        virtual protected string getConnectionString()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Runs a command that returns XML and gives back the outer XML of each top-level node,
        /// joined with no separator and no added root element.
        /// </summary>
        internal string readXMLFromCommand(SqlCommand command)
        {
            EvDebugDM2Wrapper debug = LogUtil.getLogger();
   
			StringBuilder strRet = new StringBuilder();

			XmlReader reader = null;
            // Each call opens and disposes its own connection, so the command must not depend on
            // an earlier connection or transaction.
            using (SqlConnection connection = new SqlConnection(getConnectionString()))
            {
                connection.Open();
                
                // Replaces any connection already set on the command with the one opened here.
                command.Connection = connection;
                try
                {
                    reader = command.ExecuteXmlReader();
                    // The first Read moves onto the first node; after that, each ReadOuterXml
                    // returns one whole node with its children and moves past it, so the loop
                    // stops at end of file.
                    if (reader != null)
                        reader.Read();
                    while (reader.ReadState != ReadState.EndOfFile)
                    {
                        strRet.Append(reader.ReadOuterXml());
                    }
                }
                catch (System.Exception e)
                {

                    // The logging is wrapped in its own empty catch so that a failure while
                    // logging cannot replace the original exception that is rethrown below.
                    try
                    {
                        debug.Error(MethodInfo.GetCurrentMethod().DeclaringType.Name + "::" + MethodInfo.GetCurrentMethod().Name, "Failed to get data.");
                        if (debug.GetLogLevel() < EvDebugDM2Wrapper.DM2_DEBUG_LEVEL_5)
                        {
                            GetSQLString(command, MethodInfo.GetCurrentMethod().DeclaringType.Name+ "::" + MethodInfo.GetCurrentMethod().Name, debug, false);
                        }
                        debug.Error(MethodInfo.GetCurrentMethod().DeclaringType.Name + "::" + MethodInfo.GetCurrentMethod().Name, "Exception [{0}]. Error message ...\n\t{1}", e.GetType(), e.Message);
                        debug.DebugLvl(MethodInfo.GetCurrentMethod().DeclaringType.Name + "::" + MethodInfo.GetCurrentMethod().Name, EvDebugDM2Wrapper.DM2_DEBUG_LEVEL_3, "Exception [{0}] stack trace \n{1}", e.GetType(), e.StackTrace);
                        if (e.InnerException != null)
                        {
                            debug.Error(MethodInfo.GetCurrentMethod().DeclaringType.Name + "::" + MethodInfo.GetCurrentMethod().Name, "InnerException is [{0}]. Error message ...\n\t{1}", e.InnerException.GetType(), e.InnerException.Message); ;
                            debug.DebugLvl(MethodInfo.GetCurrentMethod().DeclaringType.Name + "::" + MethodInfo.GetCurrentMethod().Name, EvDebugDM2Wrapper.DM2_DEBUG_LEVEL_3, "InnerException [{0}] stack trace \n{1}", e.InnerException.GetType(), e.InnerException.StackTrace);
                        }
                    }
                    catch
                    {
                    }
                    
                    // A bare throw rethrows the original exception and keeps its stack trace, so
                    // callers see the database error itself.
                    throw;
                }
            }

   

			return strRet.ToString();
		
        }

        /// <summary>
        /// Fills a new DataSet from a select command, using a fresh connection that is disposed at
        /// the end, and returns it.
        /// </summary>
        internal DataSet doSelectSet(SqlCommand command)
        {
            EvDebugDM2Wrapper debug = LogUtil.getLogger();
            // At log level 5 or above the command is written out as T-SQL before it runs.
            if (debug.GetLogLevel() >= EvDebugDM2Wrapper.DM2_DEBUG_LEVEL_5)
            {
                GetSQLString(command, MethodInfo.GetCurrentMethod().DeclaringType.Name + "::" + MethodInfo.GetCurrentMethod().Name, debug, false);
            }
             

            DataSet ds = new DataSet();

            using ( SqlConnection connection = new SqlConnection(getConnectionString()))
            {
                SqlDataAdapter da = new SqlDataAdapter();
                da.SelectCommand = command;
                // SqlDataAdapter.Fill opens and closes a closed connection itself, so no explicit
                // Open is needed; CommandTimeout is in seconds, so a query may run up to 120
                // seconds.
                da.SelectCommand.Connection = connection; da.SelectCommand.CommandTimeout = 120;

                try
                {
                    da.Fill(ds);
                }
                catch (System.Exception e)
                {

                    try
                    {
                        debug.Error(MethodInfo.GetCurrentMethod().DeclaringType.Name + "::" + MethodInfo.GetCurrentMethod().Name, "Failed to get data.");
                        if (debug.GetLogLevel() < EvDebugDM2Wrapper.DM2_DEBUG_LEVEL_5)
                        {
                            GetSQLString(command, MethodInfo.GetCurrentMethod().DeclaringType.Name + "::" + MethodInfo.GetCurrentMethod().Name, debug, false);
                        }
                        debug.Error(MethodInfo.GetCurrentMethod().DeclaringType.Name + "::" + MethodInfo.GetCurrentMethod().Name, "Exception [{0}]. Error message ...\n\t{1}", e.GetType(), e.Message);
                        debug.DebugLvl(MethodInfo.GetCurrentMethod().DeclaringType.Name + "::" + MethodInfo.GetCurrentMethod().Name, EvDebugDM2Wrapper.DM2_DEBUG_LEVEL_3, "Exception [{0}] stack trace \n{1}", e.GetType(), e.StackTrace);
                        if (e.InnerException != null)
                        {
                            debug.Error(MethodInfo.GetCurrentMethod().DeclaringType.Name + "::" + MethodInfo.GetCurrentMethod().Name, "InnerException is [{0}]. Error message ...\n\t{1}", e.InnerException.GetType(), e.InnerException.Message); ;
                            debug.DebugLvl(MethodInfo.GetCurrentMethod().DeclaringType.Name + "::" + MethodInfo.GetCurrentMethod().Name, EvDebugDM2Wrapper.DM2_DEBUG_LEVEL_3, "InnerException [{0}] stack trace \n{1}", e.InnerException.GetType(), e.InnerException.StackTrace);
                        }
                        ds = null;
                    }
                    catch
                    {
                    }
                    
                    // The exception reaches the caller, so this method returns a DataSet only on
                    // success.
                    throw;
                }
            }
            return ds;
        }
        

        /// <summary>
        /// Reading a key that is absent returns null, so a missing key and a stored null read the
        /// same; setting a key replaces any earlier value.
        /// </summary>
        public object this[string key]
        {
            get
            {
                if (row.ContainsKey(key))
                {
                    return row[key];
                }
                return null;
            }
            set
            {

                if (row.ContainsKey(key))
                {
                    row.Remove(key);
                }
                row[key] = value;
            }
        }

        /// <summary>
        /// Returns the live key collection of the bag, so it must not be enumerated while keys are
        /// being added or removed.
        /// </summary>
        public ICollection dmKeys()
        {
            return row.Keys;
        }
        /// <summary>
        /// Hashtable returns null for a missing key, so this reads the same as the indexer getter.
        /// </summary>
        public object dmKeyValue(string key)
        {
            return row[key];
        }
        /// <summary>
        /// Gives the current process name when USE_PROCESS_NAME is true, otherwise the fixed text
        /// "DM2WebDB".
        /// </summary>
        public static string MODULENAME
        {
            get
            {
                if (useProcessName && Process.GetCurrentProcess() != null)
                    return Process.GetCurrentProcess().ProcessName;
                else
                    return "DM2WebDB";
            }
            }

        public static bool USE_PROCESS_NAME
        {
            get
            {
                return useProcessName;

            }
            set
            {
                useProcessName = value;
            }

        }

       


        /// <summary>
        /// If the input is null, returns null, otherwise returns the input SQL with added quotes
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        protected static string FormatSQLStringForLogging(string sql)
        {
            // Doubles each single quote so the value can sit inside a quoted SQL literal in the
            // log, e.g. O'Brien becomes O''Brien; no surrounding quotes are added.
            if (sql == null)
                return sql;
            else
                return sql.Replace("'", "''");
        }

        /// <summary>
        /// If input is null returns ''(empty string SQL), otherwise surrounds input in quotes
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        protected static string FormatSQLStringForRaw(string sql)
        {
            // Null gives the empty literal ''; any other value is escaped and wrapped as a Unicode
            // literal, e.g. it's becomes N'it''s'.
            if (sql == null)
                return "''";
            else
                return "N'" + sql.Replace("'", "''") + "'";
        }

        /// <summary>
        /// Translate bool to a Port value 0f 1 or 0
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        protected static string FormatBooleanForSQL(bool input)
        {
            // Returns the text "1" for true and "0" for false, for use inside SQL text.
            return input ? "1" : "0";

        }

        /// <summary>
        /// Translate bool to a possible db bit value
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        protected static int FormatBooleanForSQLAsBit(bool input)
        {
            // Same mapping as FormatBooleanForSQL, but returned as an int for use as a parameter
            // value.
            return input ? 1 : 0;

        }

        protected static string EscapeInvalidXMLChar(string input)
        {
            // Null and empty input both give an empty string, so the result is never null.
            if (String.IsNullOrEmpty(input))
            {
                return string.Empty;
            }
            else
            {
                // SecurityElement.Escape replaces <, >, &, " and ' with their XML entities.
                return SecurityElement.Escape(input);
            }
        }

        /// <summary>
        /// Writes the failed command text and the exception message to the error log; stack traces
        /// for the exception and any inner exception go out only at debug level 3.
        /// </summary>
        protected void LogCommandError(string commandText, Exception e, EvDebugDM2Wrapper debug, string function)
        {
            debug.Error(function, String.Format("Failed to execute the command [{0}].", commandText));
            debug.Error(function, "Exception [{0}]. Error message ...\n\t{1}", e.GetType(), e.Message);
            debug.DebugLvl(function, EvDebugDM2Wrapper.DM2_DEBUG_LEVEL_3, "Exception [{0}] stack trace \n{1}", e.GetType(), e.StackTrace);
            if (e.InnerException != null)
            {
                debug.Error(function, "InnerException is [{0}]. Error message ...\n\t{1}", e.InnerException.GetType(), e.InnerException.Message);
                debug.DebugLvl(function, EvDebugDM2Wrapper.DM2_DEBUG_LEVEL_3, "InnerException [{0}] stack trace \n{1}", e.InnerException.GetType(), e.InnerException.StackTrace);
            }   
        }

        /// <summary>
        /// GetSQLString(cmd, "from where log called", debug object, true/false)
        /// </summary>
        /// <param name="cmd"></param>
        /// <param name="function"></param>
        /// <param name="debug"></param>
        /// <param name="always"></param>
        // This should be used for logging purpose only, do not expect nice sql out of this. 
        protected static void GetSQLString(SqlCommand cmd, string function, EvDebugDM2Wrapper debug, bool always = false)
        {
            // Used as the log source when rendering itself fails, while the caller's name is
            // logged alongside it.
            var callerMethod = "dbBase.GetSQLString";
            try
            {
                // Renders only at log level 5 or above, or when always is true, and only for
                // commands that have parameters; a command with no parameters logs nothing.
                if (debug.GetLogLevel() >= EvDebugDM2Wrapper.DM2_DEBUG_LEVEL_5 || always)
                {
                    if (cmd != null && cmd.Parameters.Count > 0)
                    {
                        // Stored procedures render as an exec call with a comma-separated argument
                        // list; other commands render as DECLARE/SET lines placed before the
                        // command text.
                        bool isStoredProc = cmd.CommandType == CommandType.StoredProcedure;
                       
                        StringBuilder parameters = new StringBuilder();

                        // used only if command is SP and input parameters contain table value parameters.
                        StringBuilder spTableHeader = new StringBuilder();

                        for (int i = 0; i < cmd.Parameters.Count; ++i)
                        {
                            SqlParameter commandParameter = cmd.Parameters[i];
                                                       
                            // The last-parameter flag stops a trailing comma, e.g. with @a and @b
                            // the exec list is "@a = 5," then "@b = N'x'".
                            BuildParamString(parameters, spTableHeader, commandParameter, isStoredProc, i==cmd.Parameters.Count-1, debug);
                        }

                        if (cmd.CommandType == CommandType.StoredProcedure)
                        {
                            // Output has the form "<table declarations> exec <procedure name>
                            // <arguments>".
                            debug.DebugLvl(function, EvDebugDM2Wrapper.DM2_DEBUG_LEVEL_1, "{0} exec {1} {2}", spTableHeader.ToString(), cmd.CommandText, parameters.ToString());
                        }
                        else
                        {
                            debug.DebugLvl(function, EvDebugDM2Wrapper.DM2_DEBUG_LEVEL_1, "{0} {1}", parameters.ToString(), cmd.CommandText);
                        }
                    }
                }
            }
            catch (Exception e)
            {

                debug.DebugLvl(callerMethod, EvDebugDM2Wrapper.DM2_DEBUG_LEVEL_1, "Calling function is {0}", function);
                debug.logException(function, e);

            }
        

        }

        /// <summary>
        /// Appends the text for one parameter to paramBuilder, or for a table-valued parameter of a
        /// stored procedure to spTableSqlbuilder, and always returns normally when the helpers do.
        /// </summary>
        protected static void BuildParamString(StringBuilder paramBuilder, StringBuilder spTableSqlbuilder, SqlParameter commandParameter, bool isStoredProc, bool isLastParam, EvDebugDM2Wrapper debug)
        {
            
            StringBuilder builder = paramBuilder;

            // Only a Structured parameter whose value is a DataTable takes the table path; a
            // Structured parameter with any other value falls through to the scalar path.
            if (commandParameter.SqlDbType == SqlDbType.Structured && commandParameter.Value is DataTable)
            {
                // table-valued parameters are defined ahead of sp execution, prior assignment
                builder = isStoredProc ? spTableSqlbuilder : paramBuilder;

                // The full table text is built only at log level 10 or above; below that a fixed
                // placeholder line is written instead.
                builder.AppendFormat("{0}\n", debug.GetLogLevel() >= EvDebugDM2Wrapper.DM2_DEBUG_LEVEL_10 ? GetTableString((DataTable)commandParameter.Value, commandParameter) : "Table type logging is bulky and enabled only above log level 5");
                if (isStoredProc)
                {
                    // The procedure call then refers to the table variable by its parameter name,
                    // which GetTableString declared earlier.
                    paramBuilder.AppendFormat("{0}{1}\n", commandParameter.ParameterName, !isLastParam ? "," : string.Empty);
                }
            }
            else
            {
                if (isStoredProc)
                {
                    // Stored-procedure form, e.g. "@id = 5," for a non-last Int parameter holding
                    // 5.
                    builder.AppendFormat("{0}{1}\n", getParameterNameValueAssignment(commandParameter, debug, true), !isLastParam ? "," : string.Empty);
                }
                else
                {
                    // Ad hoc form, e.g. "DECLARE @name AS NVarChar(50) SET @name = N'abc'" for an
                    // NVarChar parameter of size 50 holding abc.
                    builder.AppendFormat("DECLARE {0} AS {1} \n SET {2} \n", commandParameter.ParameterName, getParameterTypeString(commandParameter), getParameterNameValueAssignment(commandParameter, debug, false));
                }
            }    
        }

        /// <summary>
        /// Processes the parameter and gives out the output
        ///  <para type="html">
        /// 
        /// Conversion Tips:
        /// 
        /// 
        /// 
        /// SqlDbType (http://msdn.microsoft.com/en-us/library/system.data.sqldbtype%28v=VS.80%29.aspx)  
        /// 
        /// 
        /// 
        /// convert  
        /// DbType (http://msdn.microsoft.com/en-us/library/system.data.dbtype.aspx)  
        /// 
        /// 
        /// 
        /// convert  
        /// 
        /// 
        /// 
        /// SQL Server Data Type (http://msdn.microsoft.com/en-us/library/ms131092%28v=SQL.105%29.aspx)
        /// 
        /// 
        /// 
        /// convert
        /// 
        /// 
        /// 
        /// SqlDbType
        /// http://msdn.microsoft.com/en-us/library/system.data.sqldbtype.aspx
        /// 
        /// 
        /// 
        /// 
        /// SQL Data Type (.NET Data Provider for SQL Server) (table-valued parameters are native types)
        /// 
        /// bigint
        /// 
        /// 
        /// 
        /// SqlDbType.BigInt
        /// 
        /// 
        /// 
        /// 
        /// Int64
        /// Int64
        /// int64
        /// 
        /// 
        /// 
        /// binary [ ( n ) ]
        /// SqlDbType.Binary
        /// Binary
        /// byte[]
        /// 
        /// 
        /// 
        /// bit
        /// SqlDbType.Bit
        /// Boolean
        /// bool
        /// 
        /// 
        /// 
        /// char [ ( n ) ]
        /// SqlDbType.Char
        /// AnsiStringFixedLength
        /// string
        /// 
        /// 
        /// 
        /// cursor
        /// SqlDbType.Structured
        /// Object
        /// object
        /// 
        /// 
        /// 
        /// date
        /// SqlDbType.Date
        /// Date
        /// DateTime
        /// 
        /// 
        /// 
        /// datetime
        /// SqlDbType.DateTime
        /// DateTime
        /// DateTime
        /// 
        /// 
        /// 
        /// datetime2
        /// SqlDbType.DateTime2
        /// DateTime2 #
        /// DateTime
        /// 
        /// 
        /// 
        /// datetimeoffset [ (n) ]
        /// SqlDbType.DateTimeOffset
        /// DateTimeOffset #
        /// DateTimeOffset
        /// 
        /// 
        /// 
        /// decimal [ (p [ , s] ) ]
        /// SqlDbType.Decimal
        /// Decimal
        /// decimal
        /// 
        /// 
        /// 
        /// float [ (n) ]
        /// SqlDbType.Float
        /// Double
        /// double
        /// 
        /// 
        /// 
        /// geography
        /// SqlDbType.Udt
        /// Object
        /// object
        /// 
        /// Defined type
        /// 
        /// geometry
        /// SqlDbType.Udt
        /// Object
        /// object
        /// 
        /// Defined type
        /// 
        /// hierarchyid
        /// SqlDbType.Udt
        /// Object
        /// object
        /// 
        /// Defined type
        /// 
        /// image
        /// SqlDbType.Image
        /// Binary
        /// Byte[]
        /// 
        /// 
        /// 
        /// int
        /// SqlDbType.Int
        /// Int32
        /// int
        /// 
        /// 
        /// 
        /// money
        /// SqlDbType.Money
        /// Decimal
        /// Decimal
        /// 
        /// 
        /// 
        /// nchar [ (n) ]
        /// SqlDbType.NChar
        /// StringFixedLength
        /// string
        /// 
        /// 
        ///  
        /// ntext
        /// SqlDbType.NText
        /// String
        /// string
        /// 
        /// 
        /// 
        /// numeric [ (p [ , s] ) ]
        /// SqlDbType.Decimal
        /// Decimal
        /// decimal
        /// 
        /// 
        /// 
        /// nvarchar [ (n | max) ]
        /// SqlDbType.NVarChar
        /// String
        /// string
        /// 
        /// 
        /// 
        /// real
        /// SqlDbType.Real
        /// Single
        /// Float |   Single  
        /// 
        /// 
        /// 
        /// rowversion
        /// SqlDbType.Timestamp
        /// Binary
        /// byte[]
        /// 
        /// 
        /// 
        /// smalldatetime
        /// SqlDbType.DateTime
        /// date/datetime/datetime2 time
        /// DateTime
        /// 
        /// 
        /// 
        /// smallint
        /// SqlDbType.SmallInt
        /// Int16
        /// short
        /// 
        /// 
        /// 
        /// smallmoney
        /// SqlDbType.SmallMoney
        /// Decimal
        /// decimal
        /// 
        /// 
        /// 
        /// sql_variant
        /// SqlDbType.Variant
        /// Object
        /// object
        /// 
        /// 
        /// 
        /// table
        /// SqlDbType.Structured
        /// SqlDbType.Structured
        /// object
        /// 
        /// 
        /// 
        /// text
        /// SqlDbType.Text
        /// String
        /// string
        /// 
        /// 
        /// 
        /// time [ (n) ]
        /// SqlDbType.Time
        /// Time
        /// TimeSpan
        /// 
        /// 
        /// 
        /// timestamp
        /// SqlDbType.Timestamp
        /// Binary
        /// byte[]
        /// 
        /// Defined type
        /// tinyint
        /// SqlDbType.TinyInt
        /// Byte
        /// byte
        /// 
        /// 
        /// 
        /// uniqueidentifier
        /// SqlDbType.UniqueIdentifier
        /// Guid
        /// System.Guid
        /// 
        /// 
        /// 
        /// varbinary [ (n | max) ]
        /// SqlDbType.VarBinary
        /// Binary
        /// byte[]
        /// 
        /// 
        /// 
        /// varchar [ (n | max) ]
        /// SqlDbType.VarChar
        /// AnsiString
        /// string
        /// 
        /// 
        /// 
        /// xml
        /// SqlDbType.Xml
        /// Xml
        /// string # 
        /// 
        /// 
        /// 
        /// </para>
        /// 
        ///    </summary>
        /// <param name="commandParameter"></param>
        /// <returns></returns>
        protected static string getParameterNameValueAssignment(SqlParameter commandParameter, EvDebugDM2Wrapper debug, bool isStoredProc)
        {
            return string.Format("{0} = {1}", commandParameter.ParameterName, getParameterValueString(commandParameter, debug, isStoredProc));
        }

        protected static string getParameterTypeString(SqlParameter commandParameter)
        {
            // Uses the SqlDbType name and adds the size only for string parameters, e.g. NVarChar
            // with size 50 gives NVarChar(50) and Int gives Int.
            return string.Format("{0}{1}", commandParameter.SqlDbType.ToString(), isStringParameter(commandParameter) ? string.Format("({0})", commandParameter.Size) : string.Empty);
        }

        protected static string getParameterValueString(SqlParameter commandParameter, EvDebugDM2Wrapper debug,bool isStoredProc)
        {
            // Only a null reference counts as no value here; DBNull.Value is not null and so goes
            // through Convert.ToString.
            bool isnotnull = commandParameter.Value != null;

            // With no value, a stored procedure gets the keyword default, and ad hoc SQL gets the
            // type's placeholder from getParameterDefaultValueString; otherwise the value is
            // turned into text with its quotes doubled.
            string paramValue = !isnotnull ? (isStoredProc ? "default" : getParameterDefaultValueString(commandParameter.SqlDbType)) : FormatSQLStringForLogging(Convert.ToString(commandParameter.Value));

            bool logVerbose = debug.GetLogLevel() >= EvDebugDM2Wrapper.DM2_DEBUG_LEVEL_10;

            // A configured limit of zero or less falls back to 5000 characters.
            int trimsize = dmConf.getMaxStringSizetoPrintInVerbose();
            if (trimsize <= 0)
                trimsize = 5000;

            // Below log level 10, long values keep only their first and last trimsize/2
            // characters, e.g. with a limit of 5000 and a 12000-character value, characters 0–2499
            // and 9500–11999 are kept around the marker.
            if (!logVerbose && paramValue.Length > trimsize)
            {
                // don't print entire nine yards, just print partials from start and end.
                int ends_from = paramValue.Length - (trimsize / 2);
                paramValue = string.Format("{0} -********-Object Size is huge, content trimmed-********- {1}", paramValue.Substring(0, (trimsize/2)), paramValue.Substring(ends_from, (trimsize/2)));
            }

  
            // String parameters with a value are wrapped as N'...'; null values and non-string
            // types are left unquoted.
            return string.Format("{0}{1}{2}", isnotnull && isStringParameter(commandParameter) ? "N'" : string.Empty, paramValue, isnotnull && isStringParameter(commandParameter) ? "'" : string.Empty);
        }

        /// <summary>
        /// Provides default value for specific types.
        /// </summary>
        /// <param name="dbType"></param>
        /// <returns></returns>
        protected static string getParameterDefaultValueString(SqlDbType dbType)
        {
            // Numeric types get "0" as a placeholder; every other type gets an empty string.
            switch (dbType)
            {
                case SqlDbType.BigInt:
                case SqlDbType.Decimal:
                case SqlDbType.Float:
                case SqlDbType.Int:
                case SqlDbType.Money:
                case SqlDbType.Real:
                case SqlDbType.SmallInt:
                case SqlDbType.TinyInt:
                    return "0";
            }
            return string.Empty;
        }

        protected static bool isStringParameter(SqlParameter commandParameter)
        {
            // True when DbType is String, StringFixedLength, AnsiString or AnsiStringFixedLength,
            // and false for every other DbType.
            bool checkDbType = commandParameter.DbType != DbType.String
                    && commandParameter.DbType != DbType.StringFixedLength
                    && commandParameter.DbType != DbType.AnsiString;
            return !checkDbType
                || commandParameter.DbType == DbType.AnsiStringFixedLength; // explicit check
        }


        /// <summary>
        /// Renders a DataTable as T-SQL that declares a table variable and inserts its rows, one
        /// SELECT per row joined by UNION.
        /// </summary>
        public static string GetTableString(DataTable dt, SqlParameter commandParameter)
        {
            StringBuilder builder = new StringBuilder();  
            // Stays empty unless the whole build succeeds, so any exception gives an empty result
            // instead of partial text.
            string final = string.Empty;
            try
            {
                string paramName = commandParameter.ParameterName;
                // A parameter with an empty name is declared as @inputTable.
                if (string.IsNullOrEmpty(paramName))
                {
                    paramName = "@inputTable";
                }

                // Uses the parameter's table type name, or the plain TABLE keyword when no type
                // name is set.
                builder.AppendFormat("declare {0} {1}", paramName, string.IsNullOrEmpty(commandParameter.TypeName)?"TABLE":commandParameter.TypeName);
                builder.AppendLine();

                builder.AppendFormat("insert into {0}", paramName);
                builder.AppendLine();

                // A null table, or one with no columns or no rows, leaves only the declare and
                // insert lines.
                if (dt != null && dt.Columns.Count > 0 && dt.Rows.Count > 0)
                {
                    for (int i = 0; i < dt.Rows.Count; ++i)
                    {
                        for (int j = 0; j < dt.Columns.Count; j++)
                        {
                            if (j == 0)
                            {
                                builder.Append("SELECT ");
                            }
                            // DBNull becomes NULL; every other value is turned into text and
                            // quoted as a Unicode literal, so a bool true is written as N'True'.
                            builder.Append(dt.Rows[i][dt.Columns[j]] == System.DBNull.Value ? "NULL" : dbBase.FormatSQLStringForRaw(Convert.ToString(dt.Rows[i][dt.Columns[j]])));
                            // Each value is aliased with its column name, e.g. a row with Name "a"
                            // and Flag false gives "SELECT N'a' AS Name, N'False' AS Flag".
                            builder.AppendFormat(" AS {0}", dt.Columns[j].ColumnName);
                            if (j < dt.Columns.Count - 1)
                            {
                                builder.Append(", ");
                            }
                        }
                        builder.AppendLine();
                        // UNION goes between rows but not after the last one.
                        if (i < dt.Rows.Count - 1)
                        {
                            builder.Append("UNION");
                            builder.AppendLine();
                        }
                    }
                }
                final = builder.ToString();
            }
            catch (Exception error)
            {
                LogUtil.getLogger().logException("sqlBase::GetTableString", error);
            }
            return final;
        }

        ///  <summary>
        /// 
        /// <c>  
        ///    //building a datatable  
        ///    DataTable data = new DataTable();  
        ///    data.Columns.Add(DM2Entities.StrMIROptionAccessName, typeof(string));  
        ///    data.Columns.Add(DM2Entities.StrMIROptionAccessRolesName, typeof(string));  
        ///    data.Columns.Add(DM2Entities.StrMIROptionAccessIsGroupName, typeof(bool));  
        ///    DataRow temprow = data.NewRow();  
        ///    temprow[DM2Entities.StrMIROptionAccessName] = itm.getMIRName();  
        ///    temprow[DM2Entities.StrMIROptionAccessRolesName] = string.Join(",", roles);  
        ///    temprow[DM2Entities.StrMIROptionAccessIsGroupName] = false;  
        ///    data.Rows.Add(temprow);  
        ///    if (data.Rows.Count > 0)  
        ///        command = GetSPCommandForTableType(data, dm2_constants.SP_DMUPDATEMIRTABLEWITHACCESSROLES, dm2_constants.SP_DMUPDATEMIRTABLEWITHACCESSROLES_TABLE_TYPE, dm2_constants.SP_DMUPDATEMIRTABLEWITHACCESSROLES_INPUT_XML_DATA);  
        ///  </c>  
        ///  </summary>  
        /// 
        ///  <param name="data"></param>  
        ///  <param name="spName"></param>  
        ///  <param name= "TableTypeName" >DM2DocumentAccessType</param>  
        ///  <returns></returns>  
        internal SqlCommand GetSPCommandForTableType(DataTable data, string spName, string TableTypeName, string paramName)
        {
            EvDebugDM2Wrapper debug = LogUtil.getLogger();
            try
            {
                // A null or empty table gives a null command, so callers must check for null
                // before running it.
                if (data != null && data.Rows.Count > 0)
                {
                    string command = spName;
                    SqlCommand storetype = new SqlCommand(command);
                    SqlParameter tvpParam = storetype.Parameters.AddWithValue(paramName, data);
                    // Setting Structured and TypeName after AddWithValue makes the DataTable go to
                    // the server as the named table type instead of a type inferred from the
                    // value.
                    tvpParam.SqlDbType = SqlDbType.Structured;
                    tvpParam.TypeName = TableTypeName;
                    storetype.CommandType = System.Data.CommandType.StoredProcedure;
                    return storetype;
                }
            }
            catch (Exception error)
            {
                // Any failure while building is logged and the method falls through to return
                // null.
                debug.logException("dbBase::GetSPCommandForTableType()", error);
            }
            return null;
        }
    }



    /// <summary>
    /// Adds bag copying, static connection helpers and XML deserialization to dbBase.
    /// </summary>
    public abstract class dmBase : dbBase
    {

        public dmBase()
        {
        }

        /// <summary>
        /// Copies each key and value of another instance into this instance's own bag through the
        /// indexer; the two bags stay separate collections afterwards.
        /// </summary>
        public dmBase(DM2WebDB.dbBase o)
            : base()
        {
            foreach (string key in o.dmKeys())
            {
                this[key] = o[key];
            }
        }


        /// <summary>
        /// Deprecated, use DBconnection Factory for creating the connection object instead.
        /// </summary>
        /// <returns></returns>
        public static DbConnection GetDBConnection()
        {
            // Delegates to sqlBase.GetDBConnection and returns its connection, or null after
            // logging if that call throws, so callers must check for null.
            EvDebugDM2Wrapper debug = LogUtil.getLogger();

            DbConnection conn = null;
            try
            {
                debug.DebugLvl(MethodInfo.GetCurrentMethod().DeclaringType.Name + "::" + MethodInfo.GetCurrentMethod().Name, EvDebugDM2Wrapper.DM2_DEBUG_LEVEL_5, "Get DB Connection");


                conn = DM2WebDB.SQL2005.sqlBase.GetDBConnection();

            }
            catch (System.Exception e)
            {
                debug.Error(MethodInfo.GetCurrentMethod().DeclaringType.Name + "::" + MethodInfo.GetCurrentMethod().Name, "Failed to get DB Connection");
                debug.Error(MethodInfo.GetCurrentMethod().DeclaringType.Name + "::" + MethodInfo.GetCurrentMethod().Name, "Exception [{0}]. Error message ...\n\t{1}", e.GetType(), e.Message);
                debug.DebugLvl(MethodInfo.GetCurrentMethod().DeclaringType.Name + "::" + MethodInfo.GetCurrentMethod().Name, EvDebugDM2Wrapper.DM2_DEBUG_LEVEL_3, "Exception [{0}] stack trace \n{1}", e.GetType(), e.StackTrace);
                if (e.InnerException != null)
                {
                    debug.Error(MethodInfo.GetCurrentMethod().DeclaringType.Name + "::" + MethodInfo.GetCurrentMethod().Name, "InnerException is [{0}]. Error message ...\n\t{1}", e.InnerException.GetType(), e.InnerException.Message); ;
                    debug.DebugLvl(MethodInfo.GetCurrentMethod().DeclaringType.Name + "::" + MethodInfo.GetCurrentMethod().Name, EvDebugDM2Wrapper.DM2_DEBUG_LEVEL_3, "InnerException [{0}] stack trace \n{1}", e.InnerException.GetType(), e.InnerException.StackTrace);
                }
                // Clears any partly assigned result so a failure always gives null.
                conn = null;
            }

            return conn;
        }


        /// <summary>
        /// Does nothing for a null connection, and closes only one that is not already closed.
        /// </summary>
        public static void CloseDBConnection(DbConnection _conn)
        {
            EvDebugDM2Wrapper debug = LogUtil.getLogger();

            if (_conn != null)
            {
                if (_conn.State != ConnectionState.Closed)
                {
                    debug.DebugLvl(MethodInfo.GetCurrentMethod().DeclaringType.Name + "::" + MethodInfo.GetCurrentMethod().Name, EvDebugDM2Wrapper.DM2_DEBUG_LEVEL_5, "Closing DB Connection");
                    _conn.Close();
                }
            }
        }


        /// <summary>
        /// Deserializes XML into an object, returning null when deserialization throws.
        /// </summary>
        protected object getObjectFromXml(string inputXml, string namespaceName, string assembly)
        {
            // An empty or null namespace name and an empty or null assembly name each fall back to
            // a fixed default before decoding.
            if (string.IsNullOrEmpty(namespaceName))
            {
                namespaceName = "DM2ContentIndexingDataContract";
            }
            if (string.IsNullOrEmpty(assembly))
            {
                assembly = "IMWSDataContract";
            }

            object ret = null;
            try
            {
                ret = XmlManagedMsg.XMLDecoder.ReadXml(inputXml, null, namespaceName, assembly);
            }
            catch (Exception e)
            {
                EvDebugDM2Wrapper debug = EvDebugHelper.getLogger();

                // The full input XML and exception text are logged at level 1, so large inputs
                // produce large log entries.
                debug.DebugLvl("dbBase:getObjectFromXml()", EvDebugDM2Wrapper.DM2_DEBUG_LEVEL_1, "Error de-serializing the input XML : [{0}]. Exception Details: {1}", inputXml, e.ToString());
                ret = null;
            }

            return ret;
        }


    }



}
