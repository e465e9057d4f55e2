/*
 * Saves a download-center category through the DCSaveCategory stored procedure and returns the
 * same entity, updated with the id, code and message from the first row the procedure returns. A
 * null input gets a fresh entity with an empty error detail, and no database call is made. A
 * failing query, or any other exception, sets the generic DorneNia failure code. A final step
 * replaces any positive code that is defined in neither the category enum nor the general code
 * enum with that same generic code, so callers see only codes those enums define.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using AppMsgMgd = AppMsg;
using DM2WebLib.Utils;
using ErrorMessageFramework.ErrorCode;

namespace DM2WebDB.DorneNia.DownloadCenter
{
    /// <summary>
    /// Class to save category
    /// </summary>
    internal class csCategory : csBase
    {
        #region Columns
        private enum Columns
        {
            CategoryId,
            Name,
            Description,
            Attribute
        }
        #endregion

        #region Constructors
        internal csCategory() { }
        /// <summary>
        /// Copies every key that the given dbBase reports through dmKeys into this instance's
        /// indexer.
        /// </summary>
        internal csCategory(dbBase v)
        {
            foreach (string dmKey in v.dmKeys()) this[dmKey] = v[dmKey];
        }
        #endregion

        /// <summary>
        /// To save category.
        /// </summary>
        /// <param name="category"></param>
        /// <returns> The saved category </returns>
        public AppMsgMgd.DCLookupEntity saveCategory(AppMsgMgd.DCLookupEntity category)
        {
            var log = LogUtil.getLogger();
            try
            {
                // A null category is replaced by a new entity, so the caller gets back an object
                // whose errorDetail can be read.
                if (category == null) //Return empty response
                {
                    category = new AppMsgMgd.DCLookupEntity();
                    category.errorDetail = new AppMsgMgd.GenericResp();
                }
                else
                {
                    if (category.errorDetail == null)
                    {
                        category.errorDetail = new AppMsgMgd.GenericResp();
                    }
                    SqlCommand cmd = new SqlCommand("DCSaveCategory");
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue(string.Format("@i_{0}", Columns.CategoryId), category.id);
                    cmd.Parameters.AddWithValue(string.Format("@i_{0}", Columns.Name), category.name);
                    // A null description is sent as an empty string, while name and attribute are
                    // passed exactly as given.
                    cmd.Parameters.AddWithValue(string.Format("@i_{0}", Columns.Description), category.description ?? string.Empty);
                    cmd.Parameters.AddWithValue(string.Format("@i_{0}", Columns.Attribute), category.attribute);
                    DataTable aTable = null;
                    try
                    {
                        aTable = DM2WebDB.DorneNia.csBase.doSelectCommand(cmd);
                    }
                    catch
                    {
                        // Only the code is set here. aTable stays null, so the result-row block
                        // below is skipped, and the code passes the final check because it belongs
                        // to GEN_OPERATION_CODE.
                        category.errorDetail.errorCode = (int)ErrorCodeConstants.GEN_OPERATION_CODE.GEN_ERROR_DORNENIA_FAILED;
                    }
                    if ((aTable != null) && (aTable.Rows.Count > 0))
                    {
                        // Each output column is read only if it exists and is not DBNull;
                        // otherwise the value falls back to 0 or empty. A row without ReturnCode
                        // therefore reads as success (code 0).
                        category.id = aTable.Columns.Contains("ReturnId") && (aTable.Rows[0]["ReturnId"] != DBNull.Value) ? Convert.ToInt32(aTable.Rows[0]["ReturnId"]) : 0;
                        category.errorDetail.errorCode = aTable.Columns.Contains("ReturnCode") && (aTable.Rows[0]["ReturnCode"] != DBNull.Value) ? Convert.ToInt32(aTable.Rows[0]["ReturnCode"]) : 0;
                        category.errorDetail.errorMessage = aTable.Columns.Contains("ReturnMessage") && (aTable.Rows[0]["ReturnMessage"] != DBNull.Value) ? Convert.ToString(aTable.Rows[0]["ReturnMessage"]) : string.Empty;
                    }
                }
            }
            catch (Exception exp)
            {
                log.logException("csCategory.saveCategory", exp);
                category.errorDetail.errorCode = (int)ErrorCodeConstants.GEN_OPERATION_CODE.GEN_ERROR_DORNENIA_FAILED;
                category.errorDetail.errorMessage = exp.ToString();
            }
            finally
            {
                // Example: a ReturnCode of 5 that is in neither CATEGORY_OPERATION_CODE nor
                // GEN_OPERATION_CODE becomes GEN_ERROR_DORNENIA_FAILED. Zero and negative codes
                // are left unchanged.
                if (category!=null && category.errorDetail!=null && category.errorDetail.errorCode > 0)
                {
                    if (!Enum.IsDefined(typeof(ErrorCodeConstants.CATEGORY_OPERATION_CODE), category.errorDetail.errorCode) &&
                        !Enum.IsDefined(typeof(ErrorCodeConstants.GEN_OPERATION_CODE), category.errorDetail.errorCode))
                    {
                        category.errorDetail.errorCode = (int)ErrorCodeConstants.GEN_OPERATION_CODE.GEN_ERROR_DORNENIA_FAILED;
                    }
                }
            }
            return category;
        }
    }
}
