/*
 * Maps a dmClassName value to a new dbBase-derived object built from the given dbParam and returns
 * it. dmDownload, dmUserComment and any value without a case yield null. The same file defines
 * dmWebServer, which copies every key of another dbBase into itself. It then hands itself to a new
 * csWebServer for each query about web servers, licenses and the online book link.
 */
using DM2WebLib;
using DM2WebLib.Utils;
using System.Data.SqlClient;
using System.Data;
using System.Data.Sql;
using XmlManagedMsg;

namespace DM2WebDB
{
    /// <summary>
    /// Factory class to create a instance of any xxDMData class.
    /// </summary>
    public class dmWebDBFactory
    {
        /// <summary>
        /// The private constructor keeps the factory static-only; callers use
        /// createDBClassInstance.
        /// </summary>
        private dmWebDBFactory() { }
        /// <summary>
        /// One switch on className has a case for each enum member, and each case builds a fresh
        /// object from dbParamInput; for example, dmClassName.dmMedia yields a new dmMedia. Callers
        /// must handle a null return.
        /// </summary>
        public static dbBase createDBClassInstance(dbParam dbParamInput, dmClassName className)
        {
            // Stays null unless a case assigns it, which is what callers get for dmDownload,
            // dmUserComment or an out-of-range cast value.
            dbBase dbObj = null;

            switch (className)
            {
                case dmClassName.dmClient:
                    dbObj = new dmClient(dbParamInput);
                    break;
                
                case dmClassName.dmCompliancePolicy:
                    dbObj = new dmCompliancePolicy(dbParamInput);
                    break;
                
                case dmClassName.dmDelegate:
                    dbObj = new dmDelegate(dbParamInput);
                    break;
                
                case dmClassName.dmFastServer:
                    dbObj = new dmFastServer(dbParamInput);
                    break;
                
                case dmClassName.dmGlobalParam:
                    dbObj = new dmGlobalParam(dbParamInput);
                    break;
                
                case dmClassName.dmInfoManagementJobs:
                    dbObj = new dmInfoManagementJobs(dbParamInput);
                    break;
                
                case dmClassName.dmLegalHold:
                    dbObj = new dmLegalHold(dbParamInput);
                    break;
                
                case dmClassName.dmLegalHoldJobs:
                    dbObj = new dmLegalHoldJobs(dbParamInput);
                    break;
                
                case dmClassName.dmMedia:
                    dbObj = new dmMedia(dbParamInput);
                    break;
                
                case dmClassName.dmQuery:
                    dbObj = new dmQuery(dbParamInput);
                    break;
                
                case dmClassName.dmRecordManagement:
                    dbObj = new dmRecordManagement(dbParamInput);
                    break;
                
                case dmClassName.dmRestoreClient:
                    dbObj = new dmRestoreClient(dbParamInput);
                    break;
                
                case dmClassName.dmRestoreJob:
                    dbObj = new dmRestoreJob(dbParamInput);
                    break;
                
                case dmClassName.dmSchedule:
                    dbObj = new dmSchedule(dbParamInput);
                    break;
                
                case dmClassName.dmSecurity:
                    dbObj = new dmSecurity(dbParamInput);
                    break;
                
                case dmClassName.dmTagging:
                    dbObj = new dmTagging(dbParamInput);
                    break;
                
                case dmClassName.dmWebServer:
                    dbObj = new dmWebServer(dbParamInput);
                    break;

                case dmClassName.dmAdvSearchFieldData:
                    dbObj = new dmAdvSearchFieldData(dbParamInput);
                    break;

                case dmClassName.dmAdvSearchGroupData:
                    dbObj = new dmAdvSearchGroupData(dbParamInput);
                    break;

                case dmClassName.dmAppTypeData:
                    dbObj = new dmAppTypeData(dbParamInput);
                    break;

                case dmClassName.dmComplianceDirector:
                    dbObj = new dmComplianceDirector(dbParamInput);
                    break;

                case dmClassName.dmContainer:
                    dbObj = new dmContainer(dbParamInput);
                    break;

                // dmDownload has a case but creates nothing, so the result is null.
                case dmClassName.dmDownload:
                    break;

                case dmClassName.dmJob:
                    dbObj = new dmJob(dbParamInput);
                    break;

                case dmClassName.dmItemReport:
                    dbObj = new dmItemReport(dbParamInput);
                    break;

                case dmClassName.dmLegalHoldItemsToBackup:
                    dbObj = new dmLegalHoldItemsToBackup(dbParamInput);
                    break;

                case dmClassName.dmResultSet:
                    dbObj = new dmResultSet(dbParamInput);
                    break;

                case dmClassName.dmSearchParameter:
                    dbObj = new dmSearchParameter(dbParamInput);
                    break;

                case dmClassName.dmSetting:
                    dbObj = new dmSetting(dbParamInput);
                    break;

                // Like dmDownload, dmUserComment returns null.
                case dmClassName.dmUserComment:
                    break;

                case dmClassName.dmUserPref:
                    dbObj = new dmUserPref(dbParamInput);
                    break;

                case dmClassName.dmUserSession:
                    dbObj = new dmUserSession(dbParamInput);
                    break;

                case dmClassName.dmRestoreBin:
                    dbObj = new dmRestoreBin(dbParamInput);
                    break;

                case dmClassName.dmRestoreBinItem:
                    dbObj = new dmRestoreBinItem(dbParamInput);
                    break;

                case dmClassName.dmSearchParamPreference:
                    dbObj = new dmSearchParamPreference(dbParamInput);
                    break;


             }            

            // Returned as built; no further setup is done on the object here.
            return dbObj;

           
        }
        
        /// <summary>
        /// Lists the classes the factory can build. A new member needs a matching case in
        /// createDBClassInstance, or the factory returns null for it.
        /// </summary>
        public enum dmClassName
        {
            dmClient,
            dmCompliancePolicy,
            dmDelegate,
            dmFastServer,
            dmGlobalParam,
            dmInfoManagementJobs,
            dmLegalHold,
            dmLegalHoldJobs,
            dmMedia,
            dmQuery,
            dmRecordManagement,
            dmRestoreClient,
            dmRestoreJob,
            dmSchedule,
            dmSecurity,
            dmTagging,
            dmWebServer,
            dmAdvSearchFieldData,
            dmAdvSearchGroupData,
            dmAppTypeData,
            dmComplianceDirector,
            dmContainer,
            dmDownload,
            dmJob,
            dmItemReport,
            dmLegalHoldItemsToBackup,
            dmResultSet,
            dmSearchParameter,
            dmSetting,
            dmUserComment,
            dmUserPref,
            dmUserSession,
            dmRestoreBin,
            dmRestoreBinItem,
            dmSearchParamPreference
        }

    }

    
    /// <summary>
    /// Class for provisioning WebServer page.
    /// For now, it is used to determine which webserver servers clients for describe business unit
    /// </summary>
    public class dmWebServer : dbBase
    {

        /// <summary>
        /// Creates an instance with nothing copied from another dbBase.
        /// </summary>
        public dmWebServer()
        {          

        }

        /// <summary>
        /// Copies each key reported by v.dmKeys() through the indexer, so the new object carries
        /// the same settings as v. This is how the factory turns its dbParam into a dmWebServer.
        /// </summary>
        public dmWebServer(dbBase v)
        {
            foreach (string key in v.dmKeys())
            {
                // A key already present is overwritten. A null v throws here, because its keys are
                // read without a check.
                this[key] = v[key];
            }
        }

        /// <summary>
        /// Each query builds a fresh csWebServer around this object and returns its answer, so the
        /// settings copied in by the constructor drive the lookup.
        /// </summary>
        public DataTable GetWebServers()
        {
            return new DM2WebDB.DorneNia.csWebServer(this).GetWebServers();
        }

        public bool IsValidComplianceLicense()
        {
            
            // The compliance license check is answered by csWebServer from this object's settings.
            return new DM2WebDB.DorneNia.csWebServer(this).IsValidComplianceLicense();
        }

        /// <summary>
        /// See if the selected web server has license for Web Search.
        /// Related to bug#19038
        /// </summary>
        /// <returns>True/False if the selected web server has license for Web Search</returns>
        public bool HasLicenseForWebSearch()
        {          
            // Uses the same delegation: csWebServer decides, from the settings held here, whether
            // the selected server is licensed for Web Search.
            return new DM2WebDB.DorneNia.csWebServer(this).HasLicenseForWebSearch();
        }

        public string GetBookOnlineURL()
        {

            // Returns the online book link from csWebServer, based on the server settings held in
            // this object.
            return new DM2WebDB.DorneNia.csWebServer(this).GetBookOnlineURL();
        }

        public enum Columns { clientId, name }
    }
}
