/*
 * Fetches stored procedure output for SRM web reports in three stacked steps. The first gets a raw
 * DataTable from the shared executor, the second joins the single column of every row into one
 * string, and the third reads an object of type T from that string as XML. Each step calls the one
 * below it and logs requests at level 2 and failures at level 1. Detected failures are returned
 * rather than thrown: an empty string from the string step, and a freshly constructed T from the
 * object step.
 */
using System;
using System.Text;
using System.Data.Linq;
using System.Security;
using System.Data;
using System.Data.Common;
using System.Xml.Schema;
using System.Xml.Serialization;
using DM2WebLib;
using DM2WebDB.WebReports.DBLayer;

namespace DM2WebDB.SRMWebReports.DBLayer
{
    /// <summary>
    /// Static entry points that run stored procedures through the same executor as DorneNia and log
    /// under the SRMWebReports module name.
    /// </summary>
    public class SRM
    {
        public static T GetMsgObjectFromStoredProc<T>(string storedProcName, params object[] args) where T : class, new()
        {

            EvDebugDM2Wrapper evLogger = new EvDebugDM2Wrapper();
            evLogger.ModuleName = "SRMWebReports";

            // The instance is created before the query so that each failure path still returns a
            // usable object. Only a ReadXml result that is not a T makes the as-cast give null.
            T retObject = new T();
            evLogger.DebugLvl("DBLayer::SRM::GetObjectFromStoredProc<T>", 2, "Request for [{0}.{1}] object from stored procedure [{2}].", retObject.GetType().Namespace, retObject.GetType().Name, storedProcName);
            string xmlMessage = GetXMLStringFromStoredProc(storedProcName, args);
            // An empty string covers a failed query, a wrong column count and a table with no
            // rows, so these cases are not told apart here.
            if(xmlMessage == null || xmlMessage.Length == 0)
            {
                evLogger.DebugLvl("DBLayer::SRM::GetObjectFromStoredProc<T>", 1, "Request for [{0}.{1}] object from stored procedure [{2}] failed. Object is not created.", retObject.GetType().Namespace, retObject.GetType().Name, storedProcName);
            }
            else
            {
                try
                {
                    retObject = XMLHelper.ReadXml(xmlMessage, retObject) as T;
                }
                catch (Exception ex)
                {
                    evLogger.DebugLvl("DBLayer::SRM::GetObjectFromStoredProc<T>", 1, "Object [{0}.{1}] creation failed. Error : [{2}].[{3}]. XML message : [{4}]", retObject.GetType().Namespace, retObject.GetType().Name, ex.Source, ex.Message, xmlMessage);
                }
            }
            return retObject;

        }

        /// <summary>
        /// This method returns string.Empty, never null, when the query fails or the table has the
        /// wrong shape.
        /// </summary>
        public static string GetXMLStringFromStoredProc(string storedProcName, params object[] args)
        {
            EvDebugDM2Wrapper evLogger = new EvDebugDM2Wrapper();
            evLogger.ModuleName = "SRMWebReports";

            string ret = string.Empty;

            evLogger.DebugLvl("DBLayer::SRM::GetStringFromStoredProc", 2, "Request for string from stored procedure [{0}].", storedProcName);
            DataTable resultSet = SRM.GetResultsetFromStoredProc(storedProcName, args);
            if (resultSet == null)
            {
                evLogger.DebugLvl("DBLayer::SRM::GetStringFromStoredProc", 1, "Request for string from stored procedure [{0}] failed.", storedProcName);
            }
            else if(resultSet.Columns.Count != 1)
            {
                // Exactly one column is required because only column 0 of each row is read.
                evLogger.DebugLvl("DBLayer::SRM::GetStringFromStoredProc", 1, "Incompatible output from [{0}] stored procedure. Number of columns returned [{1}].", storedProcName, resultSet.Columns.Count);
            }
            else
            {
                // The capacity of 16384 characters only presizes the builder; longer results still
                // grow it.
                StringBuilder sBuilder = new StringBuilder(1024 * 16);
                for (int i = 0; i < resultSet.Rows.Count; ++i)
                {
                    // Based on EdiscoveryPhase3ColumnChanges.sql, the XML size returned as a string
                    // can go more than 4000 chars. So, internally the stored procs are returning
                    // it as a string array. And due to the compatibility reasons from the perl side,
                    // we are reading the row array and forming the string out of that.
                    sBuilder.Append(resultSet.Rows[i][0].ToString());
                }
                // Rows are joined in table order. For example, rows "<a>x" and "</a>" give
                // "<a>x</a>", and a DBNull cell adds nothing because its ToString is empty.
                ret = sBuilder.ToString();
            }
            return ret;
        }

        public static DataTable GetResultsetFromStoredProc(string storedProcName, params object[] args)
        {
            EvDebugDM2Wrapper evLogger = new EvDebugDM2Wrapper();
            evLogger.ModuleName = "SRMWebReports";

            evLogger.DebugLvl("DBLayer::SRM::GetResultsetFromStoredProc", 2, "Request for resultset from stored procedure [{0}].", storedProcName);
            // The executor logs under the WebReports module name even for SRM calls. It returns
            // null when execution throws.
            return SPDraraNoxecutor.ExecuteStoredProcedure(storedProcName, args);
        }
    }
}
