/*
 * Reads download-center data from the database and turns it into response objects: a single
 * package repository row, the lookup lists used to create a package, and the list of saved
 * packages. The repository and lookup reads catch their errors and report them through an
 * errorDetail that starts empty, using the generic DorneNia failure code for query and parsing
 * failures. The lookup read and the saved-package read get their result as one XML value from a
 * stored procedure and deserialize it with XMLHelper. The repository read maps columns one by one.
 * getErrorResponse is shared by the lookup path to build a failed response.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using DM2WebLib.Utils;
using AppMsg;
using ErrorMessageFramework.ErrorCode;
using DM2WebDB.DownloadCenter;

namespace DM2WebDB.DorneNia.DownloadCenter
{
    internal class csDataSource : csBase
    {
        /// <summary>
        /// Returns a repository object in every case; callers must check errorDetail.errorCode,
        /// because a missing row or a failure still yields an object with default field values.
        /// </summary>
        internal DCPackageRepository getPackageRepository(int id)
        {
            var log = LogUtil.getLogger();
            SqlCommand cmd = null;
            DCPackageRepository pkgRepo = new DCPackageRepository();
            pkgRepo.errorDetail = new GenericResp();
            try
            {
                log.DebugLvl("csDataSource::getPackageRepository", 4, "Repository details requested for respository id:{0}", id);

                // The id is passed as a parameter rather than concatenated, and only the first
                // matching row is used later.
                string sel = "SELECT * FROM DCPackageRepository WHERE PackageRepositoryid = @id";
                cmd = new SqlCommand(sel);
                cmd.Parameters.AddWithValue("@id", id);

                DataTable aTable = null;
                try
                {
                    // A failed query stores 10063 and the exception text; aTable stays null and
                    // the not-found branch below leaves that error in place.
                    aTable = doSelectCommand(cmd);
                }
                catch (Exception ex)
                {
                    // A new GenericResp replaces the one created above, so the stored error holds
                    // only this failure.
                    pkgRepo.errorDetail = new GenericResp();
                    pkgRepo.errorDetail.errorCode = (int)ErrorCodeConstants.GEN_OPERATION_CODE.GEN_ERROR_DORNENIA_FAILED;
                    pkgRepo.errorDetail.errorMessage = ex.ToString();
                }
                if (aTable != null && aTable.Rows.Count > 0)
                {
                    string sXml = aTable.Rows[0][((PackageRepositoryColumns.ExtraProperties).ToString())] != System.DBNull.Value ? Convert.ToString(aTable.Rows[0][((PackageRepositoryColumns.ExtraProperties).ToString())]) : string.Empty;
                    var extraProps = new DCProperties();
                    // ExtraProperties holds XML. It is deserialized into a DCProperties only when
                    // it is non-blank; otherwise extraProperties is left null rather than set to
                    // an empty object.
                    pkgRepo.extraProperties = !string.IsNullOrWhiteSpace(sXml) ? (DCProperties)DM2WebLib.XMLHelper.ReadXml(sXml, extraProps) : null;

                    // Column names come from the PackageRepositoryColumns member names. Each field
                    // falls back to 0 or an empty string when its column is DBNull.
                    pkgRepo.repositoryId = ((aTable.Rows[0][((PackageRepositoryColumns.PackageRepositoryId).ToString())]) != DBNull.Value) ? Convert.ToInt32(aTable.Rows[0][((PackageRepositoryColumns.PackageRepositoryId).ToString())]) : 0;
                    pkgRepo.respositoryName = ((aTable.Rows[0][((PackageRepositoryColumns.RepositoryName).ToString())]) != DBNull.Value) ? Convert.ToString(aTable.Rows[0][((PackageRepositoryColumns.RepositoryName).ToString())]) : string.Empty;
                    pkgRepo.domainAndUserName = ((aTable.Rows[0][((PackageRepositoryColumns.DomainUserName).ToString())]) != DBNull.Value) ? Convert.ToString(aTable.Rows[0][((PackageRepositoryColumns.DomainUserName).ToString())]) : string.Empty;
                    pkgRepo.encodedPassword = ((aTable.Rows[0][((PackageRepositoryColumns.Password).ToString())]) != DBNull.Value) ? Convert.ToString(aTable.Rows[0][((PackageRepositoryColumns.Password).ToString())]) : string.Empty;
                    pkgRepo.networkPath = ((aTable.Rows[0][((PackageRepositoryColumns.NetworkPath).ToString())]) != DBNull.Value) ? Convert.ToString(aTable.Rows[0][((PackageRepositoryColumns.NetworkPath).ToString())]) : string.Empty;
                    pkgRepo.clientId = ((aTable.Rows[0][((PackageRepositoryColumns.ClientId).ToString())]) != DBNull.Value) ? Convert.ToInt32(aTable.Rows[0][((PackageRepositoryColumns.ClientId).ToString())]) : 0;
                    pkgRepo.virtualPath = ((aTable.Rows[0][((PackageRepositoryColumns.VirtualPath).ToString())]) != DBNull.Value) ? Convert.ToString(aTable.Rows[0][((PackageRepositoryColumns.VirtualPath).ToString())]) : string.Empty;
                    pkgRepo.serverType = ((aTable.Rows[0][((PackageRepositoryColumns.RepositoryType).ToString())]) != DBNull.Value) ? Convert.ToInt32(aTable.Rows[0][((PackageRepositoryColumns.RepositoryType).ToString())]) : 0;
                }
                else if (pkgRepo.errorDetail.errorCode != (int)ErrorCodeConstants.GEN_OPERATION_CODE.GEN_ERROR_DORNENIA_FAILED)
                {
                    // A missing row that did not come from a thrown query reports 1002 with the id
                    // in the message; for example, id 7 gives "Repository not found for package
                    // repository id: [7]".
                    pkgRepo.errorDetail.errorCode = 1002;
                    pkgRepo.errorDetail.errorMessage = string.Format("Repository not found for package repository id: [{0}]", id);
                    log.DebugLvl("csDataSource::getPackageRepository", 1, pkgRepo.errorDetail.errorMessage, new object[] { });
                }
            }
            catch (Exception ex)
            {
                // Reached for failures outside the query itself, such as XML parsing or a column
                // value that cannot be converted. These overwrite any earlier error with the
                // generic code and the full exception text.
                log.DebugLvl("csDataSource::getPackageRepository", 1, "Failed to fetch properties of requested package repository id:[{0}]", id);
                pkgRepo.errorDetail.errorCode = (int)ErrorCodeConstants.GEN_OPERATION_CODE.GEN_ERROR_DORNENIA_FAILED;
                pkgRepo.errorDetail.errorMessage = ex.ToString();
                log.DebugLvl("csDataSource::getPackageRepository", 1, pkgRepo.errorDetail.errorMessage, new object[] { });
            }

            return pkgRepo;
        }

        // this method will return the lookup data based on the request
        // if the input request has null values, the return object will not contain that info
        // check each res.getXXX to see if the SP retrieved info
        public DCGetDataToCreatePackageResp getDownloadCenterLookupData(DCGetDataToCreatePackageReq request, string restrictServersToList = "")
        {
            // If the procedure returns no rows, this object is returned with its empty error
            // detail, and callers see no error and no lookup data.
            var result = new DCGetDataToCreatePackageResp();
            result.errorDetail = new GenericResp();
            var log = LogUtil.getLogger();
            try
            {
                SqlCommand cmd = new SqlCommand("DCGetDownloadCenterLookupData");
                cmd.CommandType = CommandType.StoredProcedure;
                // Each request flag is converted to a SQL bit, so the procedure fills only the
                // lists that were asked for.
                cmd.Parameters.AddWithValue("@i_GetUsers", DM2WebDB.dbBase.FormatBooleanForSQLAsBit(request.getListOfUsers));
                cmd.Parameters.AddWithValue("@i_GetCommCellGroups", DM2WebDB.dbBase.FormatBooleanForSQLAsBit(request.getListOfGroups));
                // Both group parameters are driven by the single getListOfGroups request field.
                cmd.Parameters.AddWithValue("@i_GetExternalGroups", DM2WebDB.dbBase.FormatBooleanForSQLAsBit(request.getListOfGroups));
                cmd.Parameters.AddWithValue("@i_GetCategories", DM2WebDB.dbBase.FormatBooleanForSQLAsBit(request.getCategories));
                cmd.Parameters.AddWithValue("@i_GetSubCategories", DM2WebDB.dbBase.FormatBooleanForSQLAsBit(request.getSubCategories));
                cmd.Parameters.AddWithValue("@i_GetPlatforms", DM2WebDB.dbBase.FormatBooleanForSQLAsBit(request.getPlatforms));
                cmd.Parameters.AddWithValue("@i_GetDownloadTypes", DM2WebDB.dbBase.FormatBooleanForSQLAsBit(request.getDownloadTypes));
                cmd.Parameters.AddWithValue("@i_GetProductVersions", DM2WebDB.dbBase.FormatBooleanForSQLAsBit(request.getProductVersions));
                cmd.Parameters.AddWithValue("@i_GetRecutNumbers", DM2WebDB.dbBase.FormatBooleanForSQLAsBit(request.getRecutNumbers));
                cmd.Parameters.AddWithValue("@i_GetVendors", DM2WebDB.dbBase.FormatBooleanForSQLAsBit(request.getVendors));
                cmd.Parameters.AddWithValue("@i_GetServerTypes", DM2WebDB.dbBase.FormatBooleanForSQLAsBit(request.getServerTypes));
                cmd.Parameters.AddWithValue("@i_GetDownloadedPackageUsers", DM2WebDB.dbBase.FormatBooleanForSQLAsBit(request.getDownloadedPackageUsers));
                cmd.Parameters.AddWithValue("@i_PackageId", request.packageId);
                // The server list is passed unchanged; when the caller gives none, the default
                // empty string is what is sent.
                cmd.Parameters.AddWithValue("@s_WebServerIdList", restrictServersToList);
                try
                {
                    DataTable dataTable = doSelectCommand(cmd);
                    if (dataTable != null && dataTable.Rows.Count > 0)
                    {
                        // Only the first column of the first row is read, because the procedure
                        // returns the whole response as one XML value.
                        string xmlResponse = dataTable.Rows[0][0] != DBNull.Value ? Convert.ToString(dataTable.Rows[0][0]) : string.Empty;
                        // A blank XML value is treated as a failure and logged, while a result
                        // with no rows is not.
                        if (!string.IsNullOrWhiteSpace(xmlResponse))
                        {
                            result = (DCGetDataToCreatePackageResp)DM2WebLib.XMLHelper.ReadXml(xmlResponse, result);
                        }
                        else
                        {
                            result = getErrorResponse(null, (int)ErrorCodeConstants.GEN_OPERATION_CODE.GEN_ERROR_DORNENIA_FAILED, "Stored Procedure returned empty response", true, "csDataSource::getDownloadCenterLookupData");
                        }
                    }
                }
                catch (Exception exp)
                {
                    // The inner catch handles errors from the query and from deserialization. The
                    // outer catch sees failures while the command is built, such as a null request
                    // failing at its first flag read.
                    result = getErrorResponse(null, (int)ErrorCodeConstants.GEN_OPERATION_CODE.GEN_ERROR_DORNENIA_FAILED, exp.ToString()); //Note: No need for logging here as csBase.doSelectCommand will take care of it anyway
                }
            }
            catch (Exception exp)
            {
                log.DebugLvl("csDataSource::getDownloadCenterLookupData", 1, "Failed to get requested lookup data.");
                result = getErrorResponse(null, (int)ErrorCodeConstants.GEN_OPERATION_CODE.GEN_ERROR_DORNENIA_FAILED, exp.ToString());
            }

            return result;
        }

        /// <summary>
        /// Reuses the given response or creates one, and always replaces its errorDetail with a new
        /// one holding errCode and errMsg. When logging is on, a fixed message is written at level
        /// 1 under functionName, not errMsg.
        /// </summary>
        private DCGetDataToCreatePackageResp getErrorResponse(
                            DCGetDataToCreatePackageResp exResp, int errCode, string errMsg, bool logit = false
                            , string functionName = "csDataSource::getErrorResponse")
        {
            if (exResp == null)
                exResp = new DCGetDataToCreatePackageResp();

            exResp.errorDetail = new GenericResp();
            exResp.errorDetail.errorCode = errCode;
            exResp.errorDetail.errorMessage = errMsg;

            if (logit)
            {
                LogUtil.getLogger().DebugLvl(functionName, 1, "Failed to get requested lookup data.");
            }

            return exResp;
        }

        /// <summary>
        /// Reads all saved packages from DCGetPackageListTemp as one XML document and deserializes
        /// it. The method has no try/catch, so read or parse errors reach the caller.
        /// </summary>
        internal DM2ContentIndexingMsg.GDownloadCenterResultItems getSavedPackages()
        {
            var log = LogUtil.getLogger();
            var savedPkgResult = new DM2ContentIndexingMsg.GDownloadCenterResultItems();

            System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand("DCGetPackageListTemp");
            cmd.CommandType = System.Data.CommandType.StoredProcedure;
            string xmlDownloadCenterResults = readXMLFromCommand(cmd);
            savedPkgResult = (DM2ContentIndexingMsg.GDownloadCenterResultItems)(DM2WebLib.XMLHelper.ReadXml(xmlDownloadCenterResults, savedPkgResult));
            // A null result and an empty package list both count as 0 and are logged as a failure,
            // but the object is still returned.
            bool isValidSavedPkgResult = (savedPkgResult != null && savedPkgResult.packages != null && savedPkgResult.packages.Count > 0);
            log.DebugLvl("csDataSource::getSavedPackages", 2, "Found #{0} of packages", (isValidSavedPkgResult ? savedPkgResult.packages.Count : 0));

            if (!isValidSavedPkgResult)
            {
                log.DebugLvl("csDataSource::getSavedPackages", 1, "Unable to get list of saved packages");
            }

            return savedPkgResult;
        }
    }
}
