using System;
using System.Collections.Generic;
using System.Linq;
using AppMsg;
using DM2ContentIndexingMsg;

namespace DM2WebDB.DownloadCenter
{
    /// <summary>
    /// common abstract layer for database operations associated with download center data source lookup and package information save
    /// </summary>
    public class dbDCLookupEntity
    {


        /// <summary>
        /// Saves one or more Lookup Entity (Category/Sub Category)
        /// </summary>
        /// <param name="categoriesOperationReq"></param>
        /// <returns></returns>
        public DCSaveLookupEntityResp SaveLookupEntities(DCSaveLookupEntityReq categoriesOperationReq)
        {
            // The result starts as ERROR and stays so when the request or its list is null.
            DCSaveLookupEntityResp response = new DCSaveLookupEntityResp();
            response.entitiesToSave = new System.Collections.Generic.List<DCLookupEntity>();
            // Counts items whose save returned false, and sets the overall result.
            int numOfFailures = 0;
            response.result = DCOperationResult.ERROR;
            try
            {
                // An empty list skips the loop; the finally block then sees zero failures and
                // reports SUCESS.
                if (categoriesOperationReq != null && categoriesOperationReq.entitiesToSave != null && categoriesOperationReq.entitiesToSave.Count > 0)
                {                    
                    foreach (DCLookupEntity categoryItem in categoriesOperationReq.entitiesToSave)
                    {

                        //if the operation is delete the attribute is set to 4
                        if (categoriesOperationReq.operation == CommonMsg.OperationType.DELETE)
                            categoryItem.attribute = (int)AttributeOperationType.DELETEITEM;
                        //if the attribute is not set and the operation is add.. attribute is set to 2
                        else if (categoryItem.attribute==0) //add
                            categoryItem.attribute = (int)AttributeOperationType.ADDITEM;
                        
                        // getEntity returns null for a type other than CATEGORY or SUBCATEGORY,
                        // which throws here; the finally still sets the result, but the exception
                        // passes on to the caller.
                        if (getEntity(categoryItem.entityType).Save(categoryItem) == true)
                        {
                            // Deleted items that succeed are left out of the response, while
                            // failed items are always added so the caller can read their
                            // errorDetail.
                            if (categoriesOperationReq.operation != CommonMsg.OperationType.DELETE)
                                response.entitiesToSave.Add(categoryItem);
                        }
                        else
                        {
                            // Example: 3 items with 1 failure give PARTIALSUCCESS; with 3
                            // failures, FAILURE.
                            numOfFailures++;
                            response.entitiesToSave.Add(categoryItem);
                        }
                    }
                }
            }
            finally
            {
                // Runs even after an exception, so the result shows the failures counted up to
                // that point.
                if (categoriesOperationReq != null && categoriesOperationReq.entitiesToSave != null)
                    response.result =  (numOfFailures <= 0) ? DCOperationResult.SUCESS
                                          : (numOfFailures == categoriesOperationReq.entitiesToSave.Count) ? DCOperationResult.FAILURE
                                                   : DCOperationResult.PARTIALSUCCESS;
            }
            return response;
        }



        /// <summary>
        /// returns one of the children of this class for the base class to use virtual functions based on the type
        /// </summary>
        /// <param name="type">Entity Type requested..</param>
        /// <returns></returns>
        public dbDCLookupEntity getEntity(DCEntityType type)
        {
            // A new object per call; the helper keeps no state.
            if (type == DCEntityType.CATEGORY)
                return new dbCategory();
            else if (type == DCEntityType.SUBCATEGORY)
                return new dbSubCategory();
            // Any other type yields null.
            return null;
        }

        /// <summary>
        /// saves or add delete a category or sub category
        /// </summary>
        /// <param name="entityToSave">Category or sub category object depending on which class we are in currently.</param>
        /// <returns></returns>
        protected virtual bool Save(Object entityToSave)
        {
            // The base save does nothing and reports success; the subclasses override it.
            return true;
        }

        /// <summary>
        /// Gets all the packages that are created
        /// </summary>
        /// <returns>List of Saved Packages</returns>
        public GDownloadCenterResultItems getSavedPackages()
        {
            return new DM2WebDB.DorneNia.DownloadCenter.csDataSource().getSavedPackages();
        }

        /// <summary>
        /// Retrieve all the options to be populated in the data source UI..
        /// </summary>
        /// <param name="request">Request for the lookup data</param>
        /// <returns></returns>
        public DCGetDataToCreatePackageResp getDownloadCenterLookupData(DCGetDataToCreatePackageReq request, String restrictServersToList)
        {
            // restrictServersToList is handed unchanged to the data source.
            return new DM2WebDB.DorneNia.DownloadCenter.csDataSource().getDownloadCenterLookupData(request, restrictServersToList);
        }

        public DCPackageRepository getPackageRepository(int id)
        {
            return new DM2WebDB.DorneNia.DownloadCenter.csDataSource().getPackageRepository(id);
        }

    }
}
