/*
 * Fetches the client list from the native SDK as one unmanaged buffer of fixed-size records,
 * copies each record into a managed QClientInfo, and frees the buffer with FreeCoTaskMem. Failures
 * return false and store a status code and message, which the ErrorCode and ErrorString getters
 * hand out once and then clear.
 */
using QSDKApiCsWrapper.QSDKApi;
using QSDKApiCsWrapper.QSDKMarshaledDefs;
using QSDKApiCsWrapper.QSDKDefs;
using QSDKApiCsWrapper.QSDKEnum;
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;


namespace QSDKApiCsWrapper.QSDKGetList
{
    public class QSDKGetList
    {
	    private UInt32	mQsdkErrorCode; 
        private string  mQsdkErrorString;


	    /// <summary>
	    /// Reading clears the code, so a second read after a failure returns 0.
	    /// </summary>
	    public UInt32 ErrorCode
	    { 
		    get
		    {
			    UInt32 temp	= mQsdkErrorCode;
			    mQsdkErrorCode	= 0;
			    return temp;
		    }
	    }

	    public string ErrorString
	    {
		    get
		    {
			    string temp	= string.Copy(mQsdkErrorString ?? "");
			    mQsdkErrorString	= "";
			    return temp;
		    }
	    }


	    // methods
	    public bool qGetClientList(out List<QClientInfo> clientList, out UInt32 count)
	    {
		    clientList = new List<QClientInfo>();
            count = 0;

		    IntPtr buffer = new IntPtr();
		    mQsdkErrorCode = QsdkApiWrapper.QSDKGetClientsDM2(out buffer, out count);
		    if (mQsdkErrorCode != (uint)QsdkStatus.Success)
		    {
			    mQsdkErrorString	= QsdkApiWrapper.GetErrorString(mQsdkErrorCode);
			    return false;
		    }

       
            IntPtr head = buffer;
		    for (int i = 0; i < count; ++i)
		    {
                QClientInfo_Marshaled qinfom = new QClientInfo_Marshaled();

                Marshal.PtrToStructure(head, qinfom);

                QClientInfo info = new QClientInfo();

                info.clientId = qinfom.clientId;
                
                info.clientName = qinfom.clientName;
                info.isUninstalled = qinfom.isUninstalled;
                info.osName = qinfom.osName;
                info.osType = qinfom.osType;

                clientList.Add(info);

                Marshal.DestroyStructure(head, typeof(QClientInfo_Marshaled));
               

                // Records sit back to back, so the cursor advances by the marshaled record size.
                // Here that is 4108 bytes: two ints, 2048 bytes for each 1024-char Unicode string,
                // and one more int. Record i therefore starts at buffer + i*4108.
                head = (IntPtr)((Int64)head + Marshal.SizeOf(qinfom));
		    }

		    Marshal.FreeCoTaskMem(buffer);

		    return true;
	    }    
    }
}
