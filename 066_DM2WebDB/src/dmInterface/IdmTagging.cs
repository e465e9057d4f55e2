#region

using System.Collections;
using DM2ContentIndexingMsg;
using DM2ContentIndexingDataContract;

#endregion

namespace DM2WebDB.dmInterface
{
    /// <summary>
    /// Tag operations on review-set items.
    /// </summary>
    public interface IdmTagging
    {
        #region Methods

        /// <summary>
        /// Gets the api credential info and formatted contents for reediting
        /// </summary>
        /// <param name="tagsReqXML"></param>
        /// <returns></returns>
        object getTagInfo(object tagsReqXML);

		/// <summary>
		/// Save Tag details in DB.
		/// </summary>
		/// <param name="tagOperationRequest">Tag Details</param>
		/// <returns>Status of the operation</returns>
		TagOperationResp SaveTag(TagOperationReq tagOperationRequest);

        /// <summary>
        /// syncWithCI decides whether tag changes are also sent to the content index; forceSync and
        /// cloudId go to that sync.
        /// </summary>
        bool AddTagsOnAllItems(string containerID, string userID, ArrayList tagGUIDList, bool syncWithCI, int cloudId, bool forceSync);
        bool RemoveTagsOnAllItems(string containerID, string userID, ArrayList tagGUIDList, bool syncWithCI, int cloudId, bool forceSync);
         
        /// <summary>
        /// The selected items are read from dataFilePath, not passed in memory.
        /// </summary>
        bool AddTagsOnSelectedItems(string containerID, string userID, string dataFilePath, ArrayList tagGUIDList, bool syncWithCI, int cloudId, bool forceSync);
        bool RemoveTagsOnSelectedItems(string containerID, string userID, string dataFilePath, ArrayList tagGUIDList, bool syncWithCI, int cloudId, bool forceSync);

        /// <summary>
        /// Modifies the tags as described by the request.
        /// </summary>
        /// <param name="tagOperation">The tag operation request</param>
        object ModifyTag(object tagOperation);

        #endregion
    }
}
