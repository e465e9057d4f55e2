/*
 * Turns a stored procedure name and its arguments into one exec statement, runs it through
 * csBase.doSelect, and layers string and object readers on the resulting table. DorneNia's public
 * methods form a chain: the object reader takes the XML string from the string reader, the string
 * reader takes the DataTable from the resultset method, and that method calls the internal
 * SPDraraNoxecutor. Errors become return values rather than exceptions: null for the table, an
 * empty string for the text, and a new instance for the object. All logging uses the WebReports
 * module name, with level 2 for requests and level 1 for failures.
 */
using System;
using System.Globalization;
using System.Text;
using System.Data.Linq;
using System.Security;
using System.Data;
using System.Data.Common;
using System.Xml.Schema;
using System.Xml.Serialization;
using DM2WebDB.DorneNia;
using DM2WebLib;
using DM2ContentIndexingMsg;

namespace DM2WebDB.WebReports.DBLayer
{
    #region DorneNia DBEngine

    /// <summary>
    /// Class containing static methods to access SP's on the DorneNia database.
    /// </summary>
    internal sealed class SPDraraNoxecutor : csBase
    {
        /// <summary>
        /// Executes the procedure on dornenia DB, and returns the result set as DataTable
        /// </summary>
        /// <param name="spName">Name of the procedure to be executed</param>
        /// <param name="args">Arguments list in the correct order. Storedproc name and arguments should e given in comma seperated list</param>
        /// <returns>Datatable containing the results from executing the stored procedure</returns>
        static internal DataTable ExecuteStoredProcedure(string spName, params object[] args)
        {
            EvDebugDM2Wrapper evLogger = new EvDebugDM2Wrapper();
            evLogger.ModuleName = "WebReports";

            // Arguments are written into the statement text in array order, so args must follow
            // the procedure's parameter order.
            StringBuilder spCallDetails = new StringBuilder(1024);
            spCallDetails.AppendFormat("exec {0} ", spName);
            // This is false only before the first argument; it is set after each
            // one so commas go between arguments.
            bool needsComma = false;
            foreach(object arg in args)
            {
                if(needsComma)
                    spCallDetails.Append(", ");
                // A null argument becomes the SQL literal NULL, unquoted.
                if(arg == null)
                {
                    spCallDetails.Append("NULL");
                }
                else if(string.Compare(arg.GetType().Name, "string", true) == 0)
                {
                    // The type name comparison ignores case, so System.String, whose Name is
                    // "String", matches. Embedded single quotes are doubled and the value is
                    // written as a Unicode literal; for example, O'Hara becomes N'O''Hara'.
                    spCallDetails.AppendFormat("N'{0}'", arg.ToString().Replace("'", "''"));
                }
                else if(IsNumericArg(arg))
                {
                    // Numbers are written unquoted in the invariant culture, so the decimal point
                    // is always a period. For example, 2.5 stays 2.5 rather than becoming 2,5
                    // under a comma-decimal culture.
                    spCallDetails.Append(((IFormattable)arg).ToString(null, CultureInfo.InvariantCulture));
                }
                else
                {
                    // Every other value is quoted in the same way as a string, using its ToString
                    // text. This includes enums, bool and DateTime; an enum appears by name, as in
                    // N'Pending', and a DateTime uses the current culture's format.
                    spCallDetails.AppendFormat("N'{0}'", arg.ToString().Replace("'", "''"));
                }
                needsComma = true;
            }
            DataTable ret = null;
            // For example, spName sp_x with args ("a", 5, null) yields the text: exec sp_x N'a',
            // 5, NULL
            string spExecFlatText = spCallDetails.ToString();
            try
            {
                evLogger.DebugLvl("DBLayer::SPDraraNoxecutor::ExecuteStoredProcedure", 2, "Executing stored procedure against dornenia database : [{0}]", spExecFlatText);
                ret = csBase.doSelect(spExecFlatText);
            }
            catch(Exception ex)
            {
                evLogger.DebugLvl("DBLayer::SPDraraNoxecutor::ExecuteStoredProcedure", 1, "Error executing stored procedure [{0}] against dornenia database : [{1}].[{2}]", spName, ex.Source, ex.Message);
                evLogger.DebugLvl("DBLayer::SPDraraNoxecutor::ExecuteStoredProcedure", 1, "Failed statement : [{0}]", spExecFlatText);
                // Any exception from execution is logged along with the full statement text, and
                // ret stays null, which the callers above treat as failure.
                ret = null;
            }
            return ret;
        }

        /// <summary>
        /// Returns true only for the built-in integer types, the floating-point types and decimal.
        /// Enums are rejected first because Convert.GetTypeCode reports an enum's underlying
        /// integer type, which would otherwise let it be written unquoted. The IFormattable test
        /// ensures the cast in ExecuteStoredProcedure succeeds.
        /// </summary>
        private static bool IsNumericArg(object arg)
        {
            if (arg is Enum || !(arg is IFormattable))
                return false;
            switch (Convert.GetTypeCode(arg))
            {
                case TypeCode.Byte:
                case TypeCode.SByte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64:
                case TypeCode.Single:
                case TypeCode.Double:
                case TypeCode.Decimal:
                    return true;
                default:
                    return false;
            }
        }
    }

    #endregion

    public class DorneNia
    {
        public static T GetMsgObjectFromStoredProc<T>(string storedProcName, params object[] args) where T : class, new()
        {

            EvDebugDM2Wrapper evLogger = new EvDebugDM2Wrapper();
            evLogger.ModuleName = "WebReports";

            // The default instance doubles as the failure result. If ReadXml throws, the
            // assignment never happens, and this object is returned and used for the log text.
            T retObject = new T();
            evLogger.DebugLvl("DBLayer::DorneNia::GetObjectFromStoredProc<T>", 2, "Request for [{0}.{1}] object from stored procedure [{2}].", retObject.GetType().Namespace, retObject.GetType().Name, storedProcName);
            string xmlMessage = GetXMLStringFromStoredProc(storedProcName, args);
            // A null check is kept even though GetXMLStringFromStoredProc returns string.Empty on
            // failure.
            if(xmlMessage == null || xmlMessage.Length == 0)
            {
                evLogger.DebugLvl("DBLayer::DorneNia::GetObjectFromStoredProc<T>", 1, "Request for [{0}.{1}] object from stored procedure [{2}] failed. Object is not created.", retObject.GetType().Namespace, retObject.GetType().Name, storedProcName);
            }
            else
            {
                try
                {
                    // If ReadXml returns something that is not a T, the as-cast gives null, and
                    // null is returned.
                    retObject = XMLHelper.ReadXml(xmlMessage, retObject) as T;
                }
                catch (Exception ex)
                {
                    evLogger.DebugLvl("DBLayer::DorneNia::GetObjectFromStoredProc<T>", 1, "Object [{0}.{1}] creation failed. Error : [{2}].[{3}]. XML message : [{4}]", retObject.GetType().Namespace, retObject.GetType().Name, ex.Source, ex.Message, xmlMessage);
                }
            }
            return retObject;

        }

        public static string GetXMLStringFromStoredProc(string storedProcName, params object[] args)
        {
            EvDebugDM2Wrapper evLogger = new EvDebugDM2Wrapper();
            evLogger.ModuleName = "WebReports";

            string ret = string.Empty;

            evLogger.DebugLvl("DBLayer::DorneNia::GetStringFromStoredProc", 2, "Request for string from stored procedure [{0}].", storedProcName);
            // A null table here means the executor caught an exception.
            DataTable resultSet = DorneNia.GetResultsetFromStoredProc(storedProcName, args);
            if (resultSet == null)
            {
                evLogger.DebugLvl("DBLayer::DorneNia::GetStringFromStoredProc", 1, "Request for string from stored procedure [{0}] failed.", storedProcName);
            }
            else if(resultSet.Columns.Count != 1)
            {
                evLogger.DebugLvl("DBLayer::DorneNia::GetStringFromStoredProc", 1, "Incompatible output from [{0}] stored procedure. Number of columns returned [{1}].", storedProcName, resultSet.Columns.Count);
            }
            else
            {
                // The 16384-character capacity only avoids early regrowth; it does not limit the
                // result.
                StringBuilder sBuilder = new StringBuilder(1024 * 16);
                for (int i = 0; i < resultSet.Rows.Count; ++i)
                {
                    // Based on EdiscoveryPhase3ColumnChanges.sql, the XML size returned as a string
                    // can go more than 4000 chars. So, internally the stored procs are returning
                    // it as a string array. And due to the compatibility reasons from the perl side,
                    // we are reading the row array and forming the string out of that.
                    sBuilder.Append(resultSet.Rows[i][0].ToString());
                }
                // For example, three one-column rows "<r>", "v" and "</r>" join to "<r>v</r>"; a
                // one-column table with zero rows gives an empty string.
                ret = sBuilder.ToString();
            }
            return ret;
        }

        public static DataTable GetResultsetFromStoredProc(string storedProcName, params object[] args)
        {
            EvDebugDM2Wrapper evLogger = new EvDebugDM2Wrapper();
            evLogger.ModuleName = "WebReports";

            evLogger.DebugLvl("DBLayer::DorneNia::GetResultsetFromStoredProc", 2, "Request for resultset from stored procedure [{0}].", storedProcName);
            // No extra handling happens here; the executor's null or table is passed straight up.
            return SPDraraNoxecutor.ExecuteStoredProcedure(storedProcName, args);
        }
    }
}
