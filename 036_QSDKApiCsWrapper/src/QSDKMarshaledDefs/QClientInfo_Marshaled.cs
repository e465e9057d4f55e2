/*
 * Sequential Unicode layout of one client record; both strings are inline 1024-character buffers,
 * so every record has the same size.
 */
using System.Runtime.InteropServices;
using QSDKApiCsWrapper.QSDKApi;

namespace QSDKApiCsWrapper.QSDKMarshaledDefs
{
    [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Unicode)] 
    public class QClientInfo_Marshaled   
    { 
        public int clientId;   
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1024)] 
        public string clientName;  
        public int osType;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst=1024)] 
        public string osName;  
        public int isUninstalled; 
    };

}
