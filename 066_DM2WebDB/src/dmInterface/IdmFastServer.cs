#region

using System.Data;
using DM2ContentIndexingMsg;

#endregion

namespace DM2WebDB.dmInterface
{    
    public interface IdmFastServer
    {
        #region Methods

        /// <summary>
        /// Gets the list of FAST servers registered with the calling User
        /// </summary>
        /// <returns>Resultset containing the servers information</returns>
        DataTable GetFastServers();
        /// <summary>
        /// Gets the CI server details for the given client ID.
        /// </summary>
        DM2ContentIndexingDataContract.CIServer GetSharepointInfo(int ClientId);

        #endregion
    }
}
