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
    public class dbPackage
    {


        /// <summary>
        /// Saves a package to the database.. it may create new or update based on if package exists or is new.
        /// </summary>
        /// <param name="package">Download Center Package</param>
        /// <returns></returns>
        public DCPackage SavePackage(DCPackage package)
        {
            // A null package still gets a result object, so errorDetail can always be set.
            DCPackage resultPackage = package ?? new DCPackage();
            // Starts with a blank errorDetail so the catch block can write to it without a null
            // check.
            resultPackage.errorDetail = new GenericResp();
            String funcName = "dbPackage::SavePackage";
            
            try
            {                
                // A null return keeps the input package as the result, with its blank errorDetail.
                DCPackage tempPackage = new csPackage().savePackage(package);
                if (tempPackage != null)
                    resultPackage = tempPackage;
            }
            catch (Exception exc)
            {
                resultPackage.errorDetail.errorMessage = String.Format("Exception occurred: [{0}]", exc.ToString());
                resultPackage.errorDetail.errorCode = (int)ReturnCode.DESERIALIZEXMLERROR;
            }

            // Only logs when some error message was set, by the catch or by savePackage.
            if (resultPackage.errorDetail != null && !String.IsNullOrEmpty(resultPackage.errorDetail.errorMessage))
            {
                LogUtil.getLogger().DebugLvl(funcName, (int)dmWebDB.DM2DebugLevels.dmInfo, resultPackage.errorDetail.errorMessage);

            }

            return resultPackage;
        }


        /// <summary>
        /// Returns a Download Center Package.
        /// </summary>
        /// <param name="packageId"></param>
        /// <param name="packageName"></param>
        /// <returns></returns>
        public DCPackage getPackage(int packageId, String packageName="")
        {
            return new csPackage().getPackage(packageId, packageName);
        }
    }
}
