/*
 * Wraps the database calls for record centers and record connectors. Most methods first ask
 * csBase.GetSPToExecute to turn a procedure name into command text, then run it through
 * doSelectCommand or doSafeSelect. The result is reduced to a table, the first cell as a string,
 * or a license flag. Exceptions raised inside the try blocks are caught and logged, and a failed
 * resolution or a caught exception yields null, an empty string or false, so callers cannot tell a
 * failed call from an empty answer. Several calls send the user id, a fixed locale of 1 and an XML
 * payload, so the request's details travel inside the XML.
 */
using DM2WebLib;
using DM2WebLib.Utils;
using System;
using System.Data;
using System.Data.SqlClient;

namespace DM2WebDB.DorneNia
{
    sealed class csRecordManagement : csBase
    {
        internal csRecordManagement() { } 
        /// <summary>
        /// Copies every column value named by the source's dmKeys into this instance, key by key,
        /// so the new object starts with the same column state.
        /// </summary>
        internal csRecordManagement(dbBase ObjToCopy) { foreach (string col in ObjToCopy.dmKeys()) { this[col] = ObjToCopy[col]; } }

        //Get the recordCenter xml value
        internal DataTable GetRecordCenterXmlValue(int recordCenterId)
        {
            // Stays null when the select throws, so null is the caller's only sign of failure.
            DataTable outTable = null;
            EvDebugDM2Wrapper oLog = LogUtil.getLogger();
            try
            {
                // The procedure is called by its literal name here rather than through
                // GetSPToExecute. The int id is formatted straight into the exec text; for
                // example, 42 gives "exec GetRecordCenterXmlValue 42".
                string sql=String.Format("exec GetRecordCenterXmlValue {0}", recordCenterId);
                outTable = doSafeSelect(sql);
            }
            catch (Exception ex)
            {
                // Logs the full exception text at level 1 and swallows it; the method then returns
                // the still-null table.
                oLog.DebugLvl("csRecordManagement::GetRecordCenterXmlValue", 1, "Failed to get Record Center XML Value, recordcenterid[{0}], actual exception detail: [{1}]", recordCenterId, ex.ToString());
            }

            return outTable;
        }
        
        //Get the record centers registered in the system
        internal DataTable GetRegisteredRecordCenters(int userId, string xml)
        {
            EvDebugDM2Wrapper oLog = LogUtil.getLogger();
            DataTable outTable = null;
            oLog.DebugLvl("csRecordManagement::GetRegisteredRecordCenters", 5, "Received params: xml[{0}] ", xml);
            // Null or empty XML returns null without any database work.
            if (string.IsNullOrEmpty(xml)) return outTable;
            string sqlToUse = "";
            // If the procedure name cannot be resolved, null is returned before a command is
            // built.
            if (!GetSPToExecute("DM2GetRecordCenterList", "99999999999999999999", ref sqlToUse)) return outTable;
            try
            {
                SqlCommand cmd = new SqlCommand(sqlToUse);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@i_userId", userId);
                cmd.Parameters.AddWithValue("@i_xmlText", xml);
                // No locale is sent here, unlike the connector and center operations below.
                outTable = csBase.doSelectCommand(cmd);
            }
            catch 
            {
                // The bare catch logs only the XML, so the exception type and message are lost.
                oLog.DebugLvl("csRecordManagement::GetRegisteredRecordCenters", 1, "Failed to get Record Centers, xml[{0}]", xml);
            }

            return outTable;
        }

		/// <summary>
		/// Runs the resolved connector-create procedure with the user, locale 1 and the XML, and
		/// returns the first column of the first row as a string. It returns empty when resolution
		/// fails, when no rows come back or when the call throws.
		/// </summary>
		internal String performRecordConnectorOperation(int userId, string inputXml)
        {
            EvDebugDM2Wrapper oLog = LogUtil.getLogger();            

            String spName = "DM2PerformRecordConnectorCreate";
            String sqlToUse = String.Empty;
            if (!csBase.GetSPToExecute(spName, "99999999999999999999", ref sqlToUse)) return String.Empty;
            // This empty table is only a placeholder; doSelectCommand's result replaces it.
            DataTable rsDBReturnMsg = new DataTable();
            try
            {
                SqlCommand cmd = new SqlCommand(sqlToUse);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@i_userId", userId);
                cmd.Parameters.AddWithValue("@i_localeId", 1);
                cmd.Parameters.AddWithValue("@i_xmlText", inputXml);
                
                rsDBReturnMsg = csBase.doSelectCommand(cmd);

                if (rsDBReturnMsg != null && rsDBReturnMsg.Rows != null && rsDBReturnMsg.Rows.Count > 0)
                {
                    // Convert.ToString turns a DBNull first cell into an empty string, so a null
                    // result looks the same as no rows.
                    return rsDBReturnMsg.Rows.Count > 0 ? Convert.ToString(rsDBReturnMsg.Rows[0][0]) : String.Empty;
                }
            }
            catch (Exception ex)
            {                
                // Only the exception message is logged here, not the stack trace.
                oLog.DebugLvl("csRecordManagement::performRecordConnectorOperation", 1, "Failed to insert record connector for input xml[{0}]. Error detail:[{1}]", inputXml, ex.Message);
            }

			return String.Empty;
        }

        internal String performRecordCenterOperation(int userId, string inputXml, string encryptedPassword)
        {
            EvDebugDM2Wrapper oLog = LogUtil.getLogger();

            // The same variable holds the procedure name going in and receives the resolved
            // command text through the ref argument.
            String sqlToUse = "DM2PerformRecordCenterCreate";
            if (!csBase.GetSPToExecute(sqlToUse, "99999999999999999999", ref sqlToUse)) return string.Empty;
            DataTable rsDBReturnMsg = new DataTable();
            try
            {
                SqlCommand cmd = new SqlCommand(sqlToUse);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@i_userId", userId);
                cmd.Parameters.AddWithValue("@i_localeId", 1);
                cmd.Parameters.AddWithValue("@i_xmlText", inputXml);
                // The password value is passed through as given, with no processing in this
                // method.
                cmd.Parameters.AddWithValue("@i_passWord", encryptedPassword);

                rsDBReturnMsg = csBase.doSelectCommand(cmd);

                if (rsDBReturnMsg != null && rsDBReturnMsg.Rows != null && rsDBReturnMsg.Rows.Count > 0)
                {
                    return rsDBReturnMsg.Rows.Count > 0 ? Convert.ToString(rsDBReturnMsg.Rows[0][0]) : String.Empty;
                }
                
            }
            catch (Exception ex)
            {
                // The input XML and the exception are logged, but the password parameter is left
                // out of both log lines.
                oLog.DebugLvl("csRecordManagement::performRecordCenterOperation", 1, "Failed to insert record center for input xml[{0}]", inputXml);
                oLog.logException("csRecordManagement::performRecordCenterOperation", ex);
            }

            return string.Empty; 
		}

        /// <summary>
        /// Unlike its siblings, this method has no early return: strDBReturnMsg starts empty and is
        /// only overwritten when the procedure resolves and returns at least one row.
        /// </summary>
        internal string getRegisteredRecordConnectors(int userId, string xml)
        {
            EvDebugDM2Wrapper oLog = LogUtil.getLogger();
            string sqlToUse = "DM2GetRecordConnectorList";
            string strDBReturnMsg = string.Empty;

            if (csBase.GetSPToExecute(sqlToUse, "99999999999999999999", ref sqlToUse))
            {
                DataTable rsDBReturnMsg = new DataTable();
                try
                {
                    SqlCommand cmd = new SqlCommand(sqlToUse);
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("@i_userId", userId);
                    cmd.Parameters.AddWithValue("@i_localeId", 1);
                    cmd.Parameters.AddWithValue("@i_xmlText", xml);

                    rsDBReturnMsg = csBase.doSelectCommand(cmd);

                    if (rsDBReturnMsg != null && rsDBReturnMsg.Rows != null && rsDBReturnMsg.Rows.Count > 0)
                    {
                        // Only the first cell of the first row is read; any further rows or
                        // columns are ignored.
                        strDBReturnMsg = rsDBReturnMsg.Rows.Count > 0 ? Convert.ToString(rsDBReturnMsg.Rows[0][0]) : string.Empty; 
                    }   
                }
                catch (Exception ex)
                {
                    oLog.DebugLvl("csRecordManagement::getRegisteredRecordConnectors", 1, "Failed to get record connectors for input xml[{0}]", xml);
                    // The full exception goes to logException, and the method still falls through
                    // to return the empty string.
                    oLog.logException("csRecordManagement::getRegisteredRecordConnectors", ex);
                }                
            }

            return strDBReturnMsg;
        }
        
        /// <summary>
        /// Reports whether the license procedure's retVal column in the first row is nonzero.
        /// Unresolved procedure, an exception, no rows or a DBNull value all give false.
        /// </summary>
        internal Boolean IsValidRecordCenterLicense()
        {
            EvDebugDM2Wrapper oLog = LogUtil.getLogger();
            Boolean retValue = false;
            int licenseStaus = 0;
            DataTable retTable = new DataTable();
            string sqlToUse = "";
            if (!csBase.GetSPToExecute("IsValidRecordCenterLicense", "99999999999999999999", ref sqlToUse)) return false;

            try
            {
                // The resolved text is executed with no parameters through doSafeSelect.
                string strSQL = "exec " + sqlToUse;
                retTable = doSafeSelect(strSQL);
            }
            catch (Exception exp)
            {
                // Logs the command, the exception type and message, and at level 3 the stack
                // trace. The inner exception gets the same treatment, but only one level deep.
                oLog.Error("csRecordManagement::IsValidRecordCenterLicense",
                        "Failed to execute the command [" + sqlToUse + "].");
                oLog.Error("csRecordManagement::IsValidRecordCenterLicense",
                        "Exception [{0}]. Error message ...\n\t{1}",
                        exp.GetType(), exp.Message);
                oLog.DebugLvl("csRecordManagement::IsValidRecordCenterLicense", 3,
                        "Exception [{0}] stack trace \n{1}", exp.GetType(), exp.StackTrace);
                if (exp.InnerException != null)
                {
                    oLog.Error("csRecordManagement::IsValidRecordCenterLicense",
                            "InnerException is [{0}]. Error message ...\n\t{1}",
                            exp.InnerException.GetType(), exp.InnerException.Message);
                    oLog.DebugLvl("csRecordManagement::IsValidRecordCenterLicense", 3,
                            "InnerException [{0}] stack trace \n{1}", exp.InnerException.GetType(), exp.InnerException.StackTrace);
                }
                return false;
            }
          
            if (retTable != null && retTable.Rows!= null && retTable.Rows.Count > 0)
            {
               
                // The column is looked up by the name of the retVal enum member, so a result set
                // without that column would throw here, outside the try block.
                object val = retTable.Rows[0][dmRecordManagement.IsValidRecordCenterLicense_Columns.retVal.ToString()];
                // A DBNull value leaves licenseStaus at its initial 0, which counts as invalid.
                if (!val.Equals(DBNull.Value))
                {
                    licenseStaus = Convert.ToInt32(retTable.Rows[0][dmRecordManagement.IsValidRecordCenterLicense_Columns.retVal.ToString()]);
                }
                // Any nonzero value, such as 1 or -1, counts as valid; only 0 counts as invalid.
                if (licenseStaus == 0)
                    retValue = false;
                else
                    retValue = true;
                // Clearing the local reference has no effect outside this method.
                retTable = null;
            }
            else
            {
                retValue = false;
                
            }
            // Every false outcome after a completed query logs at level 5, whatever its cause. The
            // exception path has already returned.
            if (retValue == false)
                oLog.DebugLvl("csRecordManagement::IsValidRecordCenterLicense", 5, "Record Center Licence Validation failed.");
            return retValue;

        }
        
        /// <summary>
        /// Resolves and runs the connector-operation procedure with the user, locale 1 and the XML.
        /// The method passes no operation type of its own, so the XML alone describes the request.
        /// Returns the first cell of the first row, or empty on no rows, unresolved procedure or
        /// exception.
        /// </summary>
        internal string RecordConnectorDeleteOperation(int userId, string inputXml)
        {
            EvDebugDM2Wrapper oLog = LogUtil.getLogger();

            String spName = "DM2PerformRecordConnectorOperation";
            string sqlToUse = string.Empty;
            if (!csBase.GetSPToExecute(spName, "99999999999999999999", ref sqlToUse)) return string.Empty;
            try
            {
                 DataTable rsDBReturnMsg;
                 SqlCommand cmd = new SqlCommand(sqlToUse);
                 cmd.CommandType = CommandType.StoredProcedure;
                 cmd.Parameters.AddWithValue("@i_userId", userId);
                 cmd.Parameters.AddWithValue("@i_localeId", 1);
                 cmd.Parameters.AddWithValue("@i_xmlText", inputXml);

                 rsDBReturnMsg = csBase.doSelectCommand(cmd);

                  if (rsDBReturnMsg != null && rsDBReturnMsg.Rows != null && rsDBReturnMsg.Rows.Count > 0)
                  {
                      return rsDBReturnMsg.Rows.Count > 0 ? Convert.ToString(rsDBReturnMsg.Rows[0][0]) : string.Empty;
                  }
                             
            }
            catch (Exception ex)
            {
                // Only the exception message is logged; the caller receives the same empty string
                // as for a result with no rows.
                oLog.DebugLvl("csRecordManagement::RecordConnectorDeleteOperation", 1, "Failed to Perform Opertion for input xml[{0}]. Error detail:[{1}]", inputXml, ex.Message);
            }

            return string.Empty;
        }

        /// <summary>
        /// Mirrors RecordConnectorDeleteOperation for the record-center procedure: same parameters,
        /// same first-cell result and the same empty-string fallback.
        /// </summary>
        internal string RecordCenterDeleteOperation(int userId, string inputXml)
        {
            EvDebugDM2Wrapper oLog = LogUtil.getLogger();

            String spName = "DM2PerformRecordCenterOperation";
            string sqlToUse = string.Empty;
            if (!csBase.GetSPToExecute(spName, "99999999999999999999", ref sqlToUse)) return string.Empty;
            try
            {
                SqlCommand cmd = new SqlCommand(sqlToUse);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@i_userId", userId);
                cmd.Parameters.AddWithValue("@i_localeId", 1);
                cmd.Parameters.AddWithValue("@i_xmlText", inputXml);

                DataTable rsDBReturnMsg = csBase.doSelectCommand(cmd);
                if (rsDBReturnMsg != null && rsDBReturnMsg.Rows != null && rsDBReturnMsg.Rows.Count > 0)
                {
                    return rsDBReturnMsg.Rows.Count > 0 ? Convert.ToString(rsDBReturnMsg.Rows[0][0]) : string.Empty;
                }
            }
            catch (Exception ex)
            {
                oLog.DebugLvl("csRecordManagement::RecordCenterDeleteOperation", 1, "Failed to Perform Opertion for input xml[{0}]. Error detail:[{1}]", inputXml, ex.Message);
            }

            return string.Empty;
        }    
    }
}
