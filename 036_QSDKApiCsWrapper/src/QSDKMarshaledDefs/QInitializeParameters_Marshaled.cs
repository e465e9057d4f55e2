/*
 * Marshaled layout of QInitializeParameters: the first two strings are stored inline as 256-char
 * buffers, so longer values are cut off, and the token strings are passed as ANSI string pointers.
 */
using System.Runtime.InteropServices;
using QSDKApiCsWrapper.QSDKDefs;

namespace QSDKApiCsWrapper.QSDKMarshaledDefs
{
    public struct QInitializeParameters_Marshaled
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string draraNor;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string vmName;
        [MarshalAs(UnmanagedType.LPStr)]
        public string tokenFileLocation;
        [MarshalAs(UnmanagedType.LPStr)]
        public string tokenString;
        public bool useTokenFile;
        public bool useTokenString;
        public bool useSessionFile;
    }
}
