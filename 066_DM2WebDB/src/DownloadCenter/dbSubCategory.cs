/*
 * Saves a batch of sub categories one at a time through csSubCategory and rolls the outcomes up
 * into one overall result. SaveSubCategories gives each item the delete marker for a DELETE
 * request, or the add marker when its attribute is unset (zero), then calls Save on it. Every
 * item, failed or not, is echoed back in the response. Save returns false on null input, on an
 * exception, or when the stored object comes back with a nonzero error code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppMsg;
using DM2WebLib.Utils;
using DM2WebDB.DorneNia.DownloadCenter;

namespace DM2WebDB.DownloadCenter
{
    /// <summary>
    /// Lookup Entity File Category 
    /// </summary>
    public class dbSubCategory: dbDCLookupEntity
    {

        /// <summary>
        /// Saves one or more sub categories and returns the saved sub categories with the overall result
        /// </summary>
        /// <param name="categoriesOperationReq">Request for the sub category save</param>
        /// <returns></returns>
        public DCSaveSubCategoriesMsg SaveSubCategories(DCSaveSubCategoriesMsg categoriesOperationReq)
        {
            DCSaveSubCategoriesMsg response = new DCSaveSubCategoriesMsg();
            response.subCategories = new System.Collections.Generic.List<DCSubCategory>();
            // The result stays ERROR only when the request or its list is null; an empty list ends
            // as SUCESS because there are no failures.
            response.result = DCOperationResult.ERROR;
                        
            bool isDeleteOperation = (categoriesOperationReq != null && categoriesOperationReq.operation == CommonMsg.OperationType.DELETE);
            int numOfFailures = 0;
            if (categoriesOperationReq != null && categoriesOperationReq.subCategories != null && categoriesOperationReq.subCategories.Count > 0)
            {
                foreach (DCSubCategory subCategory in categoriesOperationReq.subCategories)
                {
                    //by default is ADD!
                    if (isDeleteOperation)
                    {
                        subCategory.attribute = (int)AttributeOperationType.DELETEITEM;
                    }
                    else if (subCategory.attribute == 0) //add
                    {
                        subCategory.attribute = (int)AttributeOperationType.ADDITEM;
                    }

                    // Overload resolution picks this class's own Save(DCSubCategory), not the
                    // inherited virtual Save(Object).
                    bool ret = Save(subCategory);
                    if ((ret == false))
                        numOfFailures++;
                    response.subCategories.Add(subCategory);                    
                }
            }
            // Example: three items with one failure give PARTIALSUCCESS, three failures give
            // FAILURE, and no failures give SUCESS.
            if (categoriesOperationReq != null && categoriesOperationReq.subCategories != null)
                response.result = (numOfFailures <= 0) ? DCOperationResult.SUCESS
                                      : (numOfFailures == categoriesOperationReq.subCategories.Count) ? DCOperationResult.FAILURE
                                               : DCOperationResult.PARTIALSUCCESS;
            
            return response;
        }


        /// <summary>
        /// saves a single sub category object in the database
        /// </summary>
        /// <param name="subCategory"></param>
        /// <returns></returns>
        public bool Save(DCSubCategory subCategory)
        {
            String errorMessage = String.Empty;
            bool operationSucceded = false;
            try
            {
                if (subCategory != null)
                {
                    LogUtil.getLogger().DebugLvl("dbSubCategory::Save", (int)dmWebDB.DM2DebugLevels.clcmd, "Inputs for sub category: id: [{0}] name: [{1}] description: [{2}] and attribute: [{3}] categoryid: [{4}]", subCategory.id, subCategory.name, subCategory.description, subCategory.attribute, subCategory.categoryId);
                    subCategory = new csSubCategory().saveSubCategory(subCategory);
                    // Assigning the result only rebinds the local parameter, so the caller keeps
                    // its own reference to the item it passed in. A null return counts as failure.
                    operationSucceded = (subCategory != null && (subCategory.errorDetail == null || subCategory.errorDetail.errorCode == 0));                                        
                    

                }
                else
                {
                    LogUtil.getLogger().DebugLvl("dbSubCategory::Save", (int)dmWebDB.DM2DebugLevels.dmInfo, "No Input Supplied");
                    // This placeholder carrying INVALIDPARAMETER stays local and is never
                    // returned, so the caller only sees false.
                    subCategory = new DCSubCategory();
                    subCategory.errorDetail = new GenericResp();
                    subCategory.errorDetail.errorCode = (int)ReturnCode.INVALIDPARAMETER;
                }
                
            }
            catch (Exception e)
            {
                LogUtil.getLogger().logException("dbSubCategory::Save", e);
                // If saveSubCategory returned null before the exception, nothing is recorded.
                // Otherwise any existing error detail is replaced, not merged.
                if (subCategory != null)
                {
                    subCategory.errorDetail = new GenericResp();
                    subCategory.errorDetail.errorMessage = e.ToString();
                    subCategory.errorDetail.errorCode = (int)ReturnCode.DESERIALIZEXMLERROR;
                }

            }
            return operationSucceded;
        }
      
    }
}
