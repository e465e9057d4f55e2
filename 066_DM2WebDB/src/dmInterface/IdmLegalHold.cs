#region

using System;
using System.Collections;
using System.Data;


#endregion

namespace DM2WebDB.dmInterface
{
    /// <summary>
    /// Data access for legal holds (compliance policies): storage policies, creation, listing and
    /// restore.
    /// </summary>
    public interface IdmLegalHold
    {
        #region Methods

        /// <summary>
        /// Gets the Legal Hold Storage Policy(s) associated with the user.
        /// </summary>
        /// <param name="userName">Username within the Legal Hold Owner domain</param>
        /// <returns></returns>
        DataTable GetLegalHoldStoragePolicy( string userName );

        /// <summary>
        /// Gets the Legal Hold Storage Policy(s) associated with the user and specified domain and any of the user groups.
        /// </summary>
        /// <param name="userName">Username within the Legal Hold Owner domain</param>
        /// <param name="domainName">The Domain where the user profile is searched for</param>
        /// <param name="groupList">Any of the User Groups assigned with the profile</param>
        /// <returns></returns>
        DataTable GetLegalHoldStoragePolicy(string userName, string domainName, ArrayList groupList);

        /// <summary>
        /// Checks whether legal hold with specified name exists, if so returns true.
        /// </summary>
        /// <param name="LegalHoldName"></param>
        /// <returns></returns>
        bool Exists(string LegalHoldName);
        
        /// <summary>
        /// Overload that returns the matching rows filtered by attribute bits instead of a bool.
        /// </summary>
        DataTable Exists(string LegalHoldName, int attributes);

        /// <summary>
        /// Reports whether the legal hold license is valid.
        /// </summary>
        bool IsLegalHoldLicenseValid();

        /// <summary>
        /// Inserts a comp policy
        /// </summary>
        /// <param name="LHName">Name of the legal compliance policy</param>
        /// <param name="LHDesc">Optional businedd description</param>
        /// <param name="retainDate">The date until the archive data has to be retained</param>
        /// <param name="storagePolicyId">The storage policy oriented primary key for this backup (hold)</param>
        /// <param name="dstClientId">The destination database where the signature based archived indexables live</param>
        /// <param name="flags">Additional attribute which holds
        ///     Whether specific user or both user and group should be used for domain validation during restore,
        ///     Whether to download all the files or just download the failed download files and
        ///     Whether to do the restore on loose data and the group blob database objects(both at once or one at a time)</param>
        /// <returns></returns>
        bool Insert(string LHName, string LHDesc, DateTime retainDate, int storagePolicyId, int dstClientId,
            string UserGUID, string mailIds, dmLegalHold.DM2CompliancePolicy_Flags flags,
            ref string compPolicyId, ref int backupSetId);

        /// <summary>
        /// Fetches the list of Legal Compliance Policies associated with the user.
        /// </summary>
        /// <param name="userName">A member of the domain added to the CommCell as a user</param>
        /// <param name="dstClientId">The signature based archived indexables server</param>
        /// <returns></returns>
        DataTable GetLegalHoldList(string userName, int dstClientId);

        /// <summary>
        /// Fetches the list of Legal Compliance Policies associated with the user's username, domain and any of his user group.
        /// </summary>
        /// <param name="userName">A member of the domain added to the CommCell as a user</param>
        /// <param name="domainName">A valid domain under whose permissions the search will occur</param>
        /// <param name="groupList">Groups which this user is a member of</param>
        /// <param name="dstClientId">The signature based archived indexables server</param>
        /// <returns></returns>
        DataTable GetLegalHoldList(string userName, string domainName, ArrayList groupList, int dstClientId);

        /// <summary>
        /// Message-based form of the list call; the request and response types are fixed by the
        /// implementation.
        /// </summary>
        object GetLegalHoldList(object getLHReq);

        /// <summary>
        /// Kicks off a restore of a Compliance Policy.
        /// </summary>
        /// <param name="backupSetId"></param>
        /// <param name="ContainerID"></param>
        /// <param name="destClientId"></param>
        /// <param name="UserGuid"></param>
        /// <param name="LHRestJobId"></param>
        /// <returns>Restore status</returns>
        bool RestoreLegalHold(string backupSetId, string ContainerID, int destClientId, string UserGuid, ref int LHRestJobId);

        DataTable getLegalHoldDetails(string LegalHoldId);

        /// <summary>
        /// The int overload looks up by backup set ID, while the string overload looks up by legal
        /// hold ID.
        /// </summary>
        DataTable getLegalHoldDetails(int BackupSetID);

        DataTable Select(string LegalHoldID);

        /// <summary>
        /// Attribute is expected to hold EDMLegalHoldAttribute bits; Mark_deleted = 4 marks the
        /// hold deleted.
        /// </summary>
        bool UpdateLegalHold(string LegalHoldName, string LegalHoldDesc, DateTime RetainUntil, int Attribute, string userGUID,
			string emailIds, dmLegalHold.DM2CompliancePolicy_Flags flags );

        #endregion
    }
}
