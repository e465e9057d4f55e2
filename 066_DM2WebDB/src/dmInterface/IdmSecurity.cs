#region

using DM2WebLib;
using System.Data;

#endregion

namespace DM2WebDB.dmInterface
{
    /// <summary>
    /// User authentication and lookup, plus browse and indexing lookups.
    /// </summary>
    public interface IdmSecurity
    {
        #region Methods

        /// <summary>
        /// Adds a user to the system. Only the username needs to be specified. If username is 
        /// not specified in the domain\username format, then the domain is assumed to be the 
        /// host domain
        /// </summary>
        /// <param name="userName">Username with or without the domain specification</param>
        /// <param name="canonicalName">Canonical name of the user</param>
        /// <param name="userGUID">New (or existing) userGUID of the user as derived from CommCell</param>
        /// <param name="errorStr">Textual description of error corresponding to output</param>
        /// <returns>Status of the operation</returns>
        bool AddUserGUID(string userName, string canonicalName, ref string userGUID, ref string errorStr);

        /// <summary>
        /// This function is a wrapper over DMSecurity::UPWtoUserGuid() with the same API. The difference being
        /// that this function will be used when a user authenticates with external OS.
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="userPswd"></param>
        /// <param name="localeId"></param>
        /// <param name="id"></param>
        /// <param name="userGUID"></param>
        /// <param name="errorString"></param>
        /// <param name="errorCode"></param>
        /// <returns></returns>
        bool IsValidGalaxyUser(string userId, string userPswd, int localeId, ref int id, ref string userGUID, ref string errorString, ref int errorCode);
        /// <summary>
        /// Returns the provider rows matching the name.
        /// </summary>
        DataRow[] GetProvider(string providerName);
		DM2ContentIndexingDataContract.GetAllUserAndGroupListResp getDiscoveryComplianceUsersAndGroups(DM2ContentIndexingDataContract.GetAllUserAndGroupListReq userAndGroupsReq);

    	/// <summary>
        /// Get the cached FAST servers for browser
        /// </summary>
        /// <returns>Resultset containing FAST server information</returns>
        DM2ContentIndexingDataContract.GetBrowseIndexingPathResp getBrowseIndexingPath(DM2ContentIndexingDataContract.GetBrowseIndexingPathReq request);
        /// <summary>
        /// Overload that narrows the result by the exchange format GUID.
        /// </summary>
        DM2ContentIndexingDataContract.GetBrowseIndexingPathResp getBrowseIndexingPath(DM2ContentIndexingDataContract.GetBrowseIndexingPathReq request, string exchangeFormatGuid);
        
		/// <summary>
		/// For backward compatibility returns the Content Indexing Master Server credentials
		/// </summary>
		/// <returns>UserInfo of Content Indexing Master Server</returns>
        DM2ContentIndexingMsg.UserInfo GetMasterUserCredentialForBrowse();

        /// <summary>
        /// Returns text from validating the user against the domain and canonical name.
        /// </summary>
        string ValidateDDSUser(string userName, string domainName, string inputCanonicalName);

        /// <summary>
        /// fromTime and toTime are integers, and mode selects the browse variant.
        /// </summary>
        DataTable getBrowseClientsContents(string userGuid, int fromTime, int toTime, int clientId, int serviceType, string mailBoxOrNFS, int mode);
        /// <summary>
        /// Suggestions paged by offset and page size.
        /// </summary>
        DataTable GetSuggestion( string name, int offset, int pageSize );

        #endregion
    }
}
