#region

using System.Data;

#endregion

namespace DM2WebDB.dmInterface
{       
    /// <summary>
    /// Object server lookup filtered by user and service type.
    /// </summary>
    public interface IdmObjectServer
    {
        #region Methods

        /// <summary>
        /// Gets the list of Object servers registered with the calling User
        /// </summary>
        /// <returns>Resultset containing the servers information</returns>
        DataTable GetObjectServers(string userGUID, int serviceType);

        #endregion
    }
}
