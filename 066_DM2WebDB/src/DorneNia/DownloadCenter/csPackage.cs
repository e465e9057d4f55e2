/*
 * Reads and writes download-center packages as XML. getPackage calls the DCGetPackage procedure by
 * id or optional name, deserializes the XML it returns, and copies an icon file name out of the
 * package's extra properties. savePackage encodes the whole package to XML and sends it to
 * DCSavePackage. It then copies the returned id, code, message and timestamps back, and finally
 * reduces any positive code outside the package and general code enums to the generic DorneNia
 * failure code. Both methods return a package object in every case and report failures through
 * errorDetail rather than by throwing.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Reflection;
using DM2WebLib.Utils;
using AppMsgMgd = AppMsg;
using ErrorMessageFramework.ErrorCode;
using XmlManagedMsg;

namespace DM2WebDB.DorneNia.DownloadCenter
{
    /// <summary>
    /// Class for DM2 Download Center Package
    /// </summary>
    internal class csPackage : csBase
    {
        #region Constructors
        internal csPackage() { }
        internal csPackage(dbBase v)
        {
            // Copies every key that the given dbBase reports through dmKeys into this instance's
            // indexer.
            foreach (string dmKey in v.dmKeys()) this[dmKey] = v[dmKey];
        }
        #endregion

        /// <summary>
        /// To get the properties of a package
        /// </summary>
        /// <param name="packageId">primary key of package</param>
        /// <param name="packageName">OPTIONAL</param>
        /// <returns></returns>
        internal AppMsgMgd.DCPackage getPackage(int packageId, string packageName = "")
        {
            // A package that is not found comes back as a new, empty DCPackage with no error code
            // set; only the log records that nothing was found.
            DM2WebLib.EvDebugDM2Wrapper log = null;
            var package = new AppMsgMgd.DCPackage();
            try
            {
                log = LogUtil.getLogger();
                log.DebugLvl("csPackage.SavePackage", 4, "Getting package information from database for package id:[{0}]", packageId);
                string spName = "DCGetPackage";
                SqlCommand cmd = new SqlCommand(spName);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@packageId", packageId);
                // The name is always sent, as an empty string by default, and the procedure
                // decides how the id and name are matched.
                cmd.Parameters.AddWithValue("@packageName", packageName);
                string packageXml = readXMLFromCommand(cmd);
                if (string.IsNullOrEmpty(packageXml))
                {
                    log.DebugLvl("csPackage.SavePackage", 1, "No package found in database for package id/name provided:[{0}]/[{1}]", packageId, packageName);
                }
                else
                {
                    log.DebugLvl("csPackage.SavePackage", 10, "Package XML: [{0}] for package id:[{1}]", packageXml, packageId);
                    log.DebugLvl("csPackage.SavePackage", 3, "Deserializing package XML now", packageXml);
                    package = (AppMsgMgd.DCPackage)XmlManagedMsg.XMLDecoder.ReadXml(packageXml, package);

                    // The extra properties are scanned in order, and the name match ignores case.
                    // If several entries are named PKG_ICON_FILENAME, the last one wins.
                    if (package.extraPropContainer != null && package.extraPropContainer.extraProperties != null && package.extraPropContainer.extraProperties.Count > 0)
                    {
                        foreach (AppMsgMgd.DCArgNameValue prop in package.extraPropContainer.extraProperties)
                        {
                            if (string.Equals(prop.name, "PKG_ICON_FILENAME", StringComparison.InvariantCultureIgnoreCase))
                            {
                                package.packageIconFileName = prop.value;
                            }
                        }
                    }
                    log.DebugLvl("csPackage.SavePackage", 3, "Deserializing of package XML completed successfully.", packageXml);
                }
            }
            catch (Exception exp)
            {
                package.errorDetail.errorCode = (int)ErrorCodeConstants.GEN_OPERATION_CODE.GEN_ERROR_DORNENIA_FAILED;
                package.errorDetail.errorMessage = exp.ToString();
                log.logException("csPackage.SavePackage", exp);
            }
            return package;
        }

        /// <summary>
        /// To create new package or update an existing package
        /// </summary>
        /// <param name="package"></param>
        /// <returns>AppMsgMgd.DCPackage object with primary key and/or error details</returns>
        internal AppMsgMgd.DCPackage savePackage(AppMsgMgd.DCPackage package)
        {
            var log = LogUtil.getLogger();
            // The caller's object is updated in place when one is given, so the returned object
            // and the argument are the same instance.
            AppMsgMgd.DCPackage retVal = package ?? new AppMsgMgd.DCPackage();
            retVal.errorDetail = retVal.errorDetail ?? new AppMsgMgd.GenericResp();
            try
            {
                // The whole package is encoded to XML and sent as the single @PackageXML argument
                // to DCSavePackage.
                var packageXML = XmlManagedMsg.XMLEncoder.encode(package);
                DataTable aTable = null;
                var allowLogging = true;
                try
                {
                    aTable = doSelectCommandWithXmlTextInput("DCSavePackage", packageXML, "@PackageXML");
                }
                catch
                {
                    // Only the code is set here. aTable stays null, so the result block is
                    // skipped, and the code survives the final check because it belongs to
                    // GEN_OPERATION_CODE.
                    allowLogging = false;
                    retVal.errorDetail.errorCode = (int)ErrorCodeConstants.GEN_OPERATION_CODE.GEN_ERROR_DORNENIA_FAILED;
                }
                if ((aTable != null) && (aTable.Rows.Count > 0))
                {
                    retVal.packageId = ((aTable.Columns.Contains("ReturnId")) && (aTable.Rows[0]["ReturnId"] != DBNull.Value) ? Convert.ToInt32(aTable.Rows[0]["ReturnId"]) : 0);
                    retVal.errorDetail.errorCode = ((aTable.Columns.Contains("ReturnCode")) && (aTable.Rows[0]["ReturnCode"] != DBNull.Value) ? Convert.ToInt32(aTable.Rows[0]["ReturnCode"]) : 0);
                    // A non-positive ReturnId forces the generic failure code even when ReturnCode
                    // is 0, so a save that returns no id is never reported as success;
                    // ReturnMessage is still read afterwards.
                    if (retVal.packageId <= 0)
                        retVal.errorDetail.errorCode = (int)ErrorCodeConstants.GEN_OPERATION_CODE.GEN_ERROR_DORNENIA_FAILED;
                    retVal.errorDetail.errorMessage = ((aTable.Columns.Contains("ReturnMessage")) && (aTable.Rows[0]["ReturnMessage"] != DBNull.Value) ? Convert.ToString(aTable.Rows[0]["ReturnMessage"]) : string.Empty);
                    // Create and modified times come back as 64-bit integers and default to 0 when
                    // the column is missing or DBNull.
                    retVal.createdTime = ((aTable.Columns.Contains("CreateTime")) && (aTable.Rows[0]["CreateTime"] != DBNull.Value) ? Convert.ToInt64(aTable.Rows[0]["CreateTime"]) : 0);
                    retVal.modifiedTime = ((aTable.Columns.Contains("ModifiedTime")) && (aTable.Rows[0]["ModifiedTime"] != DBNull.Value) ? Convert.ToInt64(aTable.Rows[0]["ModifiedTime"]) : 0);
                    // Procedure-reported errors are logged at level 2 with the full package XML
                    // and the code and message.
                    if (allowLogging && (retVal.errorDetail.errorCode > 0))
                    {
                        log.DebugLvl("csPackage.SavePackage", 2, "Failed to Package. XML: [{0}] with error: [{1}]/[{2}]", packageXML, retVal.errorDetail.errorCode, retVal.errorDetail.errorMessage);
                    }
                }
            }
            catch (Exception exp)
            {
                log.logException("csPackage.SavePackage", exp);
                retVal.errorDetail.errorCode = (int)ErrorCodeConstants.GEN_OPERATION_CODE.GEN_ERROR_DORNENIA_FAILED;
                retVal.errorDetail.errorMessage = exp.ToString();
            }
            finally
            {
                // Example: a ReturnCode of 42 that is in neither PACKAGE_OPERATION_CODE nor
                // GEN_OPERATION_CODE becomes GEN_ERROR_DORNENIA_FAILED. Zero and negative codes
                // pass unchanged.
                if (retVal!=null && retVal.errorDetail!=null && retVal.errorDetail.errorCode > 0)
                {
                    if (!Enum.IsDefined(typeof(ErrorCodeConstants.PACKAGE_OPERATION_CODE), retVal.errorDetail.errorCode) &&
                        !Enum.IsDefined(typeof(ErrorCodeConstants.GEN_OPERATION_CODE), retVal.errorDetail.errorCode))
                    {
                        retVal.errorDetail.errorCode = (int)ErrorCodeConstants.GEN_OPERATION_CODE.GEN_ERROR_DORNENIA_FAILED;
                    }
                }
            }
            return retVal;
        }
    }
}
