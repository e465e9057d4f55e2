/*
 * Starts a search-based restore through the native SDK. The managed restore options are copied
 * field by field into their marshaled counterpart, and each path list is turned into a packed
 * pointer plus a count. The search items are copied into a marshaled array, and both go to one
 * native call that assigns the restore info. As in the other wrappers, a non-success status is
 * kept with its message for the read-and-clear getters, and the method returns false.
 */
using QSDKApiCsWrapper.QSDKApi;
using QSDKApiCsWrapper.QSDKMarshaledDefs;
using QSDKApiCsWrapper.QSDKDefs;
using QSDKApiCsWrapper.QSDKEnum;
using System.Collections.Generic;

namespace QSDKApiCsWrapper.QSDKSearchRestore
{
    public class QSDKSearchRestore
    {
        private uint mQsdkErrorCode;
        private string mQsdkErrorString;

        /// <summary>
        /// Returns the last status once; the read resets it to 0 so a stale failure is not reported
        /// again.
        /// </summary>
        public uint ErrorCode
        {
            get
            {
                uint temp = mQsdkErrorCode;
                mQsdkErrorCode = 0;
                return temp;
            }
        }

        /// <summary>
        /// A null message is read as empty, and the stored message is cleared after the read.
        /// </summary>
        public string ErrorString
        {
            get
            {
                string temp = string.Copy(mQsdkErrorString ?? "");
                mQsdkErrorString = "";
                return temp;
            }
        }


        /// <summary>
        /// Both ref parameters are only read and never reassigned, so the caller's objects come
        /// back as they went in.
        /// </summary>
        public bool qSearchRestore(ref QRestoreBasicOptions restoreBasicOptions, ref List<QRestoreSearchItem> restoreSearchItemList, out QRestoreInfo restoreInfo)
        {
            // An out parameter must be assigned before the method returns. This default with jobId
            // 0 is replaced when the native call assigns restoreInfo through its own out argument.
            restoreInfo = new QRestoreInfo();
            restoreInfo.jobId = 0;

            QRestoreBasicOptions_Marshaled marshaledBasicOptions = new QRestoreBasicOptions_Marshaled();

            // Scalar and string fields are copied as they are, with no null-to-empty substitution
            // as in qJobControl.
            marshaledBasicOptions.alertId = restoreBasicOptions.alertId;
            marshaledBasicOptions.appName = restoreBasicOptions.appName;
            marshaledBasicOptions.appTypeId = restoreBasicOptions.appTypeId;
            marshaledBasicOptions.archGrpCopyPrecedence = restoreBasicOptions.archGrpCopyPrecedence;
            marshaledBasicOptions.backupLevel = restoreBasicOptions.backupLevel;
            marshaledBasicOptions.backupSetId = restoreBasicOptions.backupSetId;
            marshaledBasicOptions.backupSetName = restoreBasicOptions.backupSetName;
            // Each of the four time values, browseFrom, browseTo, fromTime and toTime, is copied
            // member by member: dsflags, offset, strTime, timeZone and unixTime.
            marshaledBasicOptions.browseFrom.dsflags = restoreBasicOptions.browseFrom.dsflags;
            marshaledBasicOptions.browseFrom.offset = restoreBasicOptions.browseFrom.offset;
            marshaledBasicOptions.browseFrom.strTime = restoreBasicOptions.browseFrom.strTime;
            marshaledBasicOptions.browseFrom.timeZone = restoreBasicOptions.browseFrom.timeZone;
            marshaledBasicOptions.browseFrom.unixTime = restoreBasicOptions.browseFrom.unixTime;
            marshaledBasicOptions.browseTo.dsflags = restoreBasicOptions.browseTo.dsflags;
            marshaledBasicOptions.browseTo.offset = restoreBasicOptions.browseTo.offset;
            marshaledBasicOptions.browseTo.strTime = restoreBasicOptions.browseTo.strTime;
            marshaledBasicOptions.browseTo.timeZone = restoreBasicOptions.browseTo.timeZone;
            marshaledBasicOptions.browseTo.unixTime = restoreBasicOptions.browseTo.unixTime;
            marshaledBasicOptions.commcellNo = restoreBasicOptions.commcellNo;
            marshaledBasicOptions.currentUserId = restoreBasicOptions.currentUserId;
            marshaledBasicOptions.destAppId = restoreBasicOptions.destAppId;
            marshaledBasicOptions.destInstanceId = restoreBasicOptions.destInstanceId;
            marshaledBasicOptions.deviceFilesAsReg = restoreBasicOptions.deviceFilesAsReg;
            marshaledBasicOptions.drivepoolId = restoreBasicOptions.drivepoolId;
            marshaledBasicOptions.dstClientId = restoreBasicOptions.dstClientId;
            marshaledBasicOptions.dstClientName = restoreBasicOptions.dstClientName;
            marshaledBasicOptions.dstPath = restoreBasicOptions.dstPath;
            marshaledBasicOptions.dstUserName = restoreBasicOptions.dstUserName;
            marshaledBasicOptions.dstUserPassword = restoreBasicOptions.dstUserPassword;
            marshaledBasicOptions.entityNames = restoreBasicOptions.entityNames;
            marshaledBasicOptions.extendedOptions = restoreBasicOptions.extendedOptions;
            // The filter path list is handed to PackLPCSTRS as an array, and only the resulting
            // PackedPtr is stored. filterPathsSize carries the element count, so three paths give
            // that pointer plus 3. A null list throws here, since ToArray is called on it.
            marshaledBasicOptions.filterPaths = new QsdkApiWrapper.PackLPCSTRS(restoreBasicOptions.filterPaths.ToArray(), true).PackedPtr;
            marshaledBasicOptions.filterPathsSize = restoreBasicOptions.filterPaths.Count;
            marshaledBasicOptions.fromTime.dsflags = restoreBasicOptions.fromTime.dsflags;
            marshaledBasicOptions.fromTime.offset = restoreBasicOptions.fromTime.offset;
            marshaledBasicOptions.fromTime.strTime = restoreBasicOptions.fromTime.strTime;
            marshaledBasicOptions.fromTime.timeZone = restoreBasicOptions.fromTime.timeZone;
            marshaledBasicOptions.fromTime.unixTime = restoreBasicOptions.fromTime.unixTime;
            marshaledBasicOptions.instanceId = restoreBasicOptions.instanceId;
            marshaledBasicOptions.instanceName = restoreBasicOptions.instanceName;
            marshaledBasicOptions.jobStatus = restoreBasicOptions.jobStatus;
            marshaledBasicOptions.levelOfSOP = restoreBasicOptions.levelOfSOP;
            marshaledBasicOptions.mapFile = restoreBasicOptions.mapFile;
            marshaledBasicOptions.mediaAgentId = restoreBasicOptions.mediaAgentId;
            marshaledBasicOptions.noMappingData = restoreBasicOptions.noMappingData;
            marshaledBasicOptions.onDemandInputFile = restoreBasicOptions.onDemandInputFile;
            marshaledBasicOptions.options = restoreBasicOptions.options;
            marshaledBasicOptions.postCmd = restoreBasicOptions.postCmd;
            marshaledBasicOptions.preCmd = restoreBasicOptions.preCmd;
            marshaledBasicOptions.prepostPassword = restoreBasicOptions.prepostPassword;
            marshaledBasicOptions.prepostUserName = restoreBasicOptions.prepostUserName;
            marshaledBasicOptions.priority = restoreBasicOptions.priority;
            marshaledBasicOptions.retryHours = restoreBasicOptions.retryHours;
            marshaledBasicOptions.retryNo = restoreBasicOptions.retryNo;
            marshaledBasicOptions.sourceType = restoreBasicOptions.sourceType;
            marshaledBasicOptions.sqlOptions = restoreBasicOptions.sqlOptions;
            marshaledBasicOptions.srcClientId = restoreBasicOptions.srcClientId;
            marshaledBasicOptions.srcClientName = restoreBasicOptions.srcClientName;
            // Source paths are packed the same way; srcPathsSize matches the packed array because
            // both come from the same list.
            marshaledBasicOptions.srcPaths = new QsdkApiWrapper.PackLPCSTRS(restoreBasicOptions.srcPaths.ToArray(), true).PackedPtr;
            marshaledBasicOptions.srcPathsSize = restoreBasicOptions.srcPaths.Count;
            marshaledBasicOptions.startSuspended = restoreBasicOptions.startSuspended;
            marshaledBasicOptions.streamCount = restoreBasicOptions.streamCount;
            marshaledBasicOptions.suffix = restoreBasicOptions.suffix;
            marshaledBasicOptions.toTime.dsflags = restoreBasicOptions.toTime.dsflags;
            marshaledBasicOptions.toTime.offset = restoreBasicOptions.toTime.offset;
            marshaledBasicOptions.toTime.strTime = restoreBasicOptions.toTime.strTime;
            marshaledBasicOptions.toTime.timeZone = restoreBasicOptions.toTime.timeZone;
            marshaledBasicOptions.toTime.unixTime = restoreBasicOptions.toTime.unixTime;
            marshaledBasicOptions.useAgedData = restoreBasicOptions.useAgedData;

            // The marshaled array has exactly one slot per search item, in list order. An empty
            // list yields an empty array and a count of 0 in the call.
            QRestoreSearchItem_Marshaled[] arr = new QRestoreSearchItem_Marshaled[restoreSearchItemList.Count];
            for (int i = 0; i < restoreSearchItemList.Count; i++)
            {
                // Only these seven fields are carried over from each search item.
                arr[i].appId = restoreSearchItemList[i].appId;
                arr[i].appType = restoreSearchItemList[i].appType;
                arr[i].archiveFileId = restoreSearchItemList[i].archiveFileId;
                arr[i].archiveFileOffset = restoreSearchItemList[i].archiveFileOffset;
                arr[i].commcellNumber = restoreSearchItemList[i].commcellNumber;
                arr[i].exchangeLinkName = restoreSearchItemList[i].exchangeLinkName;
                arr[i].fileName = restoreSearchItemList[i].fileName;
            }

            // arr.Length is passed as the item count, so the count always agrees with the array
            // contents.
            mQsdkErrorCode = QsdkApiWrapper.QSDKSearchRestore(marshaledBasicOptions, arr, arr.Length, out restoreInfo);

            // Success returns true with restoreInfo as assigned by the native call; failure stores
            // the code and its looked-up text for the getters.
            if (mQsdkErrorCode != (uint)QsdkStatus.Success)
            {
                mQsdkErrorString = QsdkApiWrapper.GetErrorString(mQsdkErrorCode);
                return false;
            }

            return true;
        }

    }
}
