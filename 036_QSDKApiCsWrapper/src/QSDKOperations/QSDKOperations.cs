/*
 * Thin wrappers over native SDK operations: job control, XML execution and processing, and count
 * and list queries for storage policies and client groups. Each method prepares its arguments and
 * makes one wrapper call. On a non-success status it stores the code and its message and returns
 * false. The ErrorCode and ErrorString getters return those once and then reset them, and only the
 * last error is kept between calls.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using QSDKApiCsWrapper.QSDKApi;
using QSDKApiCsWrapper.QSDKMarshaledDefs;
using QSDKApiCsWrapper.QSDKDefs;
using QSDKApiCsWrapper.QSDKEnum;

namespace QSDKApiCsWrapper.QSDKOperations
{
    public class QSDKOperations
    {
        private UInt32 mQsdkErrorCode;
        private string mQsdkErrorString;

        /// <summary>
        /// Reading clears the code, so read it once right after a false return.
        /// </summary>
        public UInt32 ErrorCode
        {
            get
            {
                UInt32 temp = mQsdkErrorCode;
                mQsdkErrorCode = 0;
                return temp;
            }
        }

        public string ErrorString
        {
            // A null message is read as empty, so this getter never returns null.
            get
            {
                string temp = string.Copy(mQsdkErrorString ?? "");
                mQsdkErrorString = "";
                return temp;
            }
        }

        /// <summary>
        /// Copies the caller's parameters into the marshaled form field by field; the ref parameter
        /// is only read, never written back.
        /// </summary>
        public bool qJobControl(ref QJobControlParameters jobControlParams)
        {
            QJobControlParameters_Marshaled marshaledParams = new QJobControlParameters_Marshaled();
            marshaledParams.appType = jobControlParams.appType;
            marshaledParams.backupSetId = jobControlParams.backupSetId;
            // Null names become empty strings, so the native call receives a string for each of
            // the five name fields.
            marshaledParams.backupSetName = (jobControlParams.backupSetName == null) ? String.Empty : jobControlParams.backupSetName;
            marshaledParams.clientId = jobControlParams.clientId;
            marshaledParams.clientName = (jobControlParams.clientName == null) ? String.Empty : jobControlParams.clientName;
            marshaledParams.instanceId = jobControlParams.instanceId;
            marshaledParams.instanceName = (jobControlParams.instanceName == null) ? String.Empty : jobControlParams.instanceName;
            marshaledParams.jobId = jobControlParams.jobId;
            marshaledParams.mediaAgentId = jobControlParams.mediaAgentId;
            marshaledParams.mediaAgentName = (jobControlParams.mediaAgentName == null) ? String.Empty : jobControlParams.mediaAgentName;
            marshaledParams.operationId = jobControlParams.operationId;
            marshaledParams.priority = jobControlParams.priority;
            marshaledParams.subclientId = jobControlParams.subclientId;
            marshaledParams.subclientName = (jobControlParams.subclientName == null) ? String.Empty : jobControlParams.subclientName;

            mQsdkErrorCode = QsdkApiWrapper.QSDKJobControl(ref marshaledParams);

            if (mQsdkErrorCode != (uint)QsdkStatus.Success)
            {
                mQsdkErrorString = QsdkApiWrapper.GetErrorString(mQsdkErrorCode);
                return false;
            }
            return true;
        }

        public bool qExecute([In] ref QExecuteParams qExecuteParams, [In, Out] ref QExecuteInfo qExecuteInfo)
        {
            // Preallocates a 5,000,000-character buffer for the XML result. The result is copied
            // to qExecuteInfo.output only on success, so on failure that field keeps its previous
            // value.
            StringBuilder outputBuilder = new StringBuilder(5000000);
            mQsdkErrorCode = QsdkApiWrapper.QSDKQExecute_NOSTL(qExecuteParams.xmlInput, outputBuilder);
            if (mQsdkErrorCode != (uint)QsdkStatus.Success)
            {
                mQsdkErrorString = QsdkApiWrapper.GetErrorString(mQsdkErrorCode);
                return false;
            }

            qExecuteInfo.output = outputBuilder.ToString();
            return true;
        }

        public bool qProcessXML([In]string vmName, [In]string xmlInput, [In, Out]ref StringBuilder xmlOutput)
        {
            // The caller owns xmlOutput; its capacity sets the buffer size handed to native code,
            // and nothing is copied back here.
            mQsdkErrorCode = QsdkApiWrapper.QSDKProcessXML(vmName, xmlInput, xmlOutput);

            if (mQsdkErrorCode != (uint)QsdkStatus.Success)
            {
                mQsdkErrorString = QsdkApiWrapper.GetErrorString(mQsdkErrorCode);
                return false;
            }
            return true;

        }

        public bool getStoragePoliciesCount([In] string vmName, [In, Out] ref int count)
        {
            // count goes straight through by ref; this method does not reset it beforehand or on
            // failure.
            mQsdkErrorCode = QsdkApiWrapper.QSDKGetStoragePoliciesCount_NOSTL(vmName, ref count);

            if (mQsdkErrorCode != (uint)QsdkStatus.Success)
            {
                mQsdkErrorString = QsdkApiWrapper.GetErrorString(mQsdkErrorCode);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Length of the placeholder string written into each list slot; it is static, so all
        /// instances share it.
        /// </summary>
        private static int SIZE = 1024;
        public bool getStoragePolicies([In] string vmName, [In, Out] string[] storagePolicyList)
        {
            // Each slot is overwritten with 1024 spaces before the call, discarding whatever the
            // caller put there. An empty array skips the loop, and the native call still runs.
            for (int i = 0; i < storagePolicyList.GetLength(0); i++)
            {
                storagePolicyList[i] = new string(' ', SIZE);
            }
            mQsdkErrorCode = QsdkApiWrapper.QSDKGetStoragePolicies_NOSTL(vmName, storagePolicyList);

            if (mQsdkErrorCode != (uint)QsdkStatus.Success)
            {
                mQsdkErrorString = QsdkApiWrapper.GetErrorString(mQsdkErrorCode);
                return false;
            }

            return true;
        }

        public bool getClientGroupsCount([In] string vmName, [In, Out] ref int count)
        {
            mQsdkErrorCode = QsdkApiWrapper.QSDKGetClientGroupsCount_NOSTL(vmName, ref count);

            if (mQsdkErrorCode != (uint)QsdkStatus.Success)
            {
                mQsdkErrorString = QsdkApiWrapper.GetErrorString(mQsdkErrorCode);
                return false;
            }

            return true;

        }

        public bool getClientGroups([In] string vmName, [In, Out] string[] clientGroupList)
        {
            // Same preparation as getStoragePolicies: every slot becomes a 1024-space string. The
            // array length is taken as given, so the caller decides how many entries are offered.
            for (int i = 0; i < clientGroupList.GetLength(0); i++)
            {
                clientGroupList[i] = new string(' ', SIZE);
            }

            mQsdkErrorCode = QsdkApiWrapper.QSDKGetClientGroups_NOSTL(vmName, clientGroupList);

            if (mQsdkErrorCode != (uint)QsdkStatus.Success)
            {
                mQsdkErrorString = QsdkApiWrapper.GetErrorString(mQsdkErrorCode);
                return false;
            }

            return true;
        }
    }
}
