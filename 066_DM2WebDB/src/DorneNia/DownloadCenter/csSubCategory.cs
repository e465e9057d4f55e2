/*
 * Saves a download-center sub category through the DCSaveSubCategory stored procedure, passing its
 * own id and its parent category id. The same entity is returned, updated with the id, code and
 * message from the first row the procedure returns. A null input is returned as null with no
 * database call. A failing query, or any other exception, sets the generic DorneNia failure code.
 * A final step maps positive codes that are defined in neither the sub-category enum nor the
 * general code enum to that generic code.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using DM2WebLib.Utils;
using AppMsgMgd = AppMsg;
using ErrorMessageFramework.ErrorCode;

namespace DM2WebDB.DorneNia.DownloadCenter
{
    /// <summary>
    /// Class to save sub category
    /// </summary>
    internal class csSubCategory : csBase
    {
        #region Columns
        private enum Columns
        {
            SubCategoryId,
            CategoryId,
            Name,
            Description,
            Attribute
        }
        #endregion

        #region Constructors
        internal csSubCategory() { }
        #endregion

        /// <summary>
        /// To save sub category
        /// </summary>
        /// <param name="subCategory"></param>
        /// <returns> The save sub category details </returns>
        internal AppMsgMgd.DCSubCategory saveSubCategory(AppMsgMgd.DCSubCategory subCategory)
        {
            DataTable aTable = null;

            try
            {
                // Unlike the category save, a null input is not replaced; the caller gets null
                // back, and the final step skips it.
                if (subCategory == null)
                    return subCategory;
                else
                {
                    if (subCategory.errorDetail == null)
                    {
                        subCategory.errorDetail = new AppMsgMgd.GenericResp();
                    }
                    SqlCommand cmd = new SqlCommand("DCSaveSubCategory");
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue(string.Format("@i_{0}", Columns.SubCategoryId), subCategory.id);
                    cmd.Parameters.AddWithValue(string.Format("@i_{0}", Columns.CategoryId), subCategory.categoryId);
                    cmd.Parameters.AddWithValue(string.Format("@i_{0}", Columns.Name), subCategory.name);
                    // A null description is sent as an empty string, while name and attribute are
                    // passed as given.
                    cmd.Parameters.AddWithValue(string.Format("@i_{0}", Columns.Description), subCategory.description ?? string.Empty);
                    cmd.Parameters.AddWithValue(string.Format("@i_{0}", Columns.Attribute), subCategory.attribute);
                    try
                    {
                        aTable = doSelectCommand(cmd);
                    }
                    catch
                    {
                        // Only the code is set here. aTable stays null, so the result-row block is
                        // skipped, and the general code passes the final check.
                        subCategory.errorDetail.errorCode = (int)ErrorCodeConstants.GEN_OPERATION_CODE.GEN_ERROR_DORNENIA_FAILED;
                    }
                    if ((aTable != null) && (aTable.Rows.Count > 0))
                    {
                        // Each column is read only if it exists and is not DBNull, falling back to
                        // 0 or empty, so a missing ReturnCode reads as success.
                        subCategory.id = aTable.Columns.Contains("ReturnId") && (aTable.Rows[0]["ReturnId"] != DBNull.Value) ? Convert.ToInt32(aTable.Rows[0]["ReturnId"]) : 0;
                        subCategory.errorDetail.errorCode = aTable.Columns.Contains("ReturnCode") && (aTable.Rows[0]["ReturnCode"] != DBNull.Value) ? Convert.ToInt32(aTable.Rows[0]["ReturnCode"]) : 0;
                        subCategory.errorDetail.errorMessage = aTable.Columns.Contains("ReturnMessage") && (aTable.Rows[0]["ReturnMessage"] != DBNull.Value) ? Convert.ToString(aTable.Rows[0]["ReturnMessage"]) : string.Empty;
                    }
                }
            }
            catch (Exception exp)
            {
                var log = LogUtil.getLogger();
                log.logException("csSubCategory::saveSubCategory", exp);
                if (subCategory != null)
                {
                    // A new GenericResp replaces any detail already set, so the message and code
                    // reflect only this exception.
                    subCategory.errorDetail = new AppMsgMgd.GenericResp();
                    subCategory.errorDetail.errorMessage = exp.ToString();
                    subCategory.errorDetail.errorCode = (int)ErrorCodeConstants.GEN_OPERATION_CODE.GEN_ERROR_DORNENIA_FAILED;
                }
            }
            finally
            {
                // Example: a returned code of 9 that is in neither SUB_CATEGORY_OPERATION_CODE nor
                // GEN_OPERATION_CODE becomes GEN_ERROR_DORNENIA_FAILED.
                if (subCategory != null && subCategory.errorDetail != null && subCategory.errorDetail.errorCode > 0)
                {
                    if (!Enum.IsDefined(typeof(ErrorCodeConstants.SUB_CATEGORY_OPERATION_CODE), subCategory.errorDetail.errorCode) &&
                        !Enum.IsDefined(typeof(ErrorCodeConstants.GEN_OPERATION_CODE), subCategory.errorDetail.errorCode))
                        subCategory.errorDetail.errorCode = (int)ErrorCodeConstants.GEN_OPERATION_CODE.GEN_ERROR_DORNENIA_FAILED;
                }
            }
            return subCategory;
        }
    }
}
