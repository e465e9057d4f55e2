/*
 * Passes an XML string to two audit stored procedures as the parameter @inputXML. InsertItemEvent
 * calls sp_dm2_AuditOperation and returns the first cell of the first row as a string. It returns
 * an empty string when no row comes back or when an exception is caught and logged. GetAuditValue
 * calls sp_dm2_GetAuditValue and returns the resulting table, but on failure it logs the exception
 * and rethrows it.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.Common;
using DM2WebLib;
using DM2WebLib.Utils;

namespace DM2WebDB.SQL2005
{
    class sqlItemAudit : sqlBase
    {
        public sqlItemAudit()
        { 
        
        }

        internal string InsertItemEvent(string iXml)
        {
            EvDebugDM2Wrapper ed = LogUtil.getLogger();
            string spName = "sp_dm2_AuditOperation";           
            string auditID = string.Empty;
            try
            {
                DataTable tbl = new DataTable();
               
                string sSQL = string.Format(spName);
                SqlCommand cmd = new SqlCommand(sSQL);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@inputXML", iXml);
                tbl = doSelectCommand(cmd);
                // Checks for a null table and for zero rows before reading row 0, column 0.
                // Convert.ToString turns a DBNull cell into an empty string.
                if (tbl != null && tbl.Rows != null && tbl.Rows.Count > 0)
                {
                    auditID = Convert.ToString(tbl.Rows[0][0]);

                }

            }
            catch (Exception ex)
            {
                // The exception is only logged here, so the caller cannot tell a failure from an
                // empty result.
                ed.logException("sqlItemAudit::InsertItemEvent", ex);
            }
            return auditID;
        }

        internal DataTable GetAuditValue(string iXml)
        {
            EvDebugDM2Wrapper ed = LogUtil.getLogger();
            DataTable tbl = new DataTable();
            string spName = "sp_dm2_GetAuditValue";
            string auditID = string.Empty;
            try
            {

                string sSQL = string.Format(spName);
                SqlCommand cmd = new SqlCommand(sSQL);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@inputXML", iXml);
                tbl = doSelectCommand(cmd);

            }
            catch (Exception ex)
            {
                // The caller receives the exception rather than this null table.
                tbl = null;
                ed.logException("sqlItemAudit::GetAuditValue", ex);
                throw ex;
            }
            return tbl;
        }
    }
}
