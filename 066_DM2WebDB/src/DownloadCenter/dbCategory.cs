/*
 * Saves one category lookup entity through csCategory and reports success as a boolean;
 * dbDCLookupEntity.SaveLookupEntities reaches this Save through getEntity for CATEGORY items.
 */
using System;
using System.Linq;
using AppMsg;
using DM2WebLib.Utils;

using DM2WebDB.DorneNia.DownloadCenter; 

namespace DM2WebDB.DownloadCenter
{
    /// <summary>
    /// Download Center Lookup Entity
    /// </summary>
    public class dbCategory: dbDCLookupEntity
    {
        /// <summary>
        /// save category object in to the database
        /// </summary>
        /// <param name="oCategory"></param>
        /// <returns></returns>
        protected override bool Save(Object oCategory)
        {
            String errorMessage = String.Empty;
            DCLookupEntity categorySaved = (DCLookupEntity)oCategory;
            bool operationSucceded = false;
            try
            {
                LogUtil.getLogger().DebugLvl("dbCategory::Save", (int)dmWebDB.DM2DebugLevels.clcmd, "Inputs for category: id: [{0}] name: [{1}] description: [{2}] and attribute: [{3}]", categorySaved.id, categorySaved.name, categorySaved.description, categorySaved.attribute);
                categorySaved = new csCategory().saveCategory(categorySaved);
                // Success means the returned object has no error detail or an error code of zero;
                // any other code makes the result false.
                operationSucceded = (categorySaved.errorDetail == null || categorySaved.errorDetail.errorCode == 0);
            }
            catch (Exception e)
            {
                LogUtil.getLogger().logException("dbCategory::Save", e);
                // On an exception the result stays false, and the error is recorded on whatever
                // the local reference holds at that point, which is the input item if saveCategory
                // threw.
                if (categorySaved != null)
                {
                    if (categorySaved.errorDetail == null)
                        categorySaved.errorDetail = new GenericResp();
                    categorySaved.errorDetail.errorMessage = e.ToString();
                    categorySaved.errorDetail.errorCode = (int)ReturnCode.DESERIALIZEXMLERROR;
                }

            }
            return operationSucceded;
        }

    }
}
