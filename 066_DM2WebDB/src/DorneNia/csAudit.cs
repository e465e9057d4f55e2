/*
 * Sends an audit XML string to a stored procedure whose name csBase.GetSPToExecute confirms, and
 * returns the first cell of the procedure's first result row as text, or an empty string when no
 * procedure is run, no row returns, or an exception is logged.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using DM2WebLib.Utils;

namespace DM2WebDB.DorneNia
{
    /// <summary>
    /// Class for DorneNia Module Operations - Audit
    /// </summary>
    sealed class csAudit : csBase
    {
        internal csAudit()
        { }

        /// <summary>
        /// Public method to audit the Files, Projects and Archive Operations Performed in the workspace
        /// </summary>
        /// <param name="iXml">Xml string with the audit details</param>
        /// <returns>ErrorXml string</returns>
        internal string Insert(string iXml)
        {
            DM2WebLib.EvDebugDM2Wrapper logger = LogUtil.getLogger();
            string __procName = "DM2AuditOperation";
            string __zeroIdValue = "99999999999999999999";
            string __output = string.Empty;

            // The procedure runs only when this returns true; passing __procName by ref lets the
            // call replace the name used below.
            if(csBase.GetSPToExecute(__procName, __zeroIdValue, ref __procName))
            {
                DataTable __cResult = new DataTable();
                try
                {
                    SqlCommand __command = new SqlCommand(__procName);
                    __command.CommandType = System.Data.CommandType.StoredProcedure;

                    // Typing the parameter as SqlDbType.Xml sends the string as server xml rather
                    // than plain text.
                    SqlParameter __param_xml = new SqlParameter("@i_xmlText", SqlDbType.Xml);
                    __param_xml.Value = iXml;
                    __command.Parameters.Add(__param_xml);
                    __cResult = csBase.doSelectCommand(__command);

                    // With a null or empty table, __output keeps its empty-string default.
                    if(__cResult != null && __cResult.Rows != null && __cResult.Rows.Count > 0)
                        __output = Convert.ToString(__cResult.Rows[0][0]);
                }
                catch (Exception e)
                {
                    logger.logException("csAudit::Insert", e);
                }
            }
            return __output;
        }
    }
}
