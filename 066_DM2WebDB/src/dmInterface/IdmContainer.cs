#region

using DM2ContentIndexingDataContract;

#endregion

namespace DM2WebDB.dmInterface
{
    /// <summary>
    /// Data access for review-set containers. Requests and responses are typed as object, so each
    /// implementation fixes the real message type.
    /// </summary>
    public interface IdmContainer
    {
        #region Methods

        /// <summary>
        /// Fetches the list of containers for the username
        /// </summary>
        /// <param name="containerReq"></param>
        /// <returns>Returns the resultset holding the container details</returns>
        object GetContainerList(object containerReq);

        /// <summary>
        /// Creates a container with the given attributes.
        /// </summary>
        /// <param name="createContainerReq"></param>
        /// <returns>Returns the resultset with the details about the new container the user has requested to create</returns>
        object CreateContainerReq(object createContainerReq);

        /// <summary>
        /// Deletes the requested container.
        /// </summary>
        /// <param name="deleteContainerReq"></param>
        /// <returns>Returns the resultset with the details about the container the user has requested to delete</returns>
        object DeleteContainerReq(object deleteContainerReq);

		//checks if given user has access to delete selected container
	    bool checkContainerAcces( string userGuid ,int containerId, int entityType, dmContainer.Container_Access accessType);

        //function for sharing - fetching users and user groups from dmqueryset
    	object getSharedUserAndGroupsOnEntity(object req);

        //function for sharing - setting users and user groups from dmqueryset
        object setSharedUserAndGroupsOnEntity(object req);

        //function for sharing - fetching domain users and user groups from dmqueryset
        object getUserAndUserGroupsForSharing(object req, DM2ContentIndexingMsg.SiteMode mode);

        /// <summary>
        /// Count of the user's containers of the given entity type.
        /// </summary>
        int GetContainerCount(int entityType, string userGuid);

		long GetContainerCapability(string userGUID);
        #endregion
    }
}
