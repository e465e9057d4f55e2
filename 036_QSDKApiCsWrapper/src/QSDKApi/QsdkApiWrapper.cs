/*
 * Declares the native job-manager entry points of the library named by QsdkLibrary.Name, plus two
 * helpers for working with them. Most calls return a uint status where 0 (QsdkStatus.Success)
 * means success, and GetErrorString turns any other code into text. Text results come back in a
 * caller-supplied StringBuilder, and the buffer length goes in a separate size argument where the
 * signature has one. PackLPCSTRS builds one CoTaskMem block holding a char-pointer array and its
 * ANSI strings, for native calls that take such an array.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using QSDKApiCsWrapper.QSDKDefs;
using QSDKApiCsWrapper.QSDKMarshaledDefs;
using QSDKApiCsWrapper.QSDKEnum;
using QSDKApiCsWrapper.QSDKDefinitions;

namespace QSDKApiCsWrapper.QSDKApi
{
    /// <summary>
    /// The native job-manager API. Every call returns 0 on success or an error code that
    /// GetErrorString turns into text. Not sealed: callers derive their own session wrappers.
    /// </summary>
    public class QsdkApiWrapper
    {
        /// <summary>
        /// With no CharSet given, string arguments are marshaled as ANSI char pointers and bool as
        /// the 4-byte Win32 BOOL; the same holds for every import below.
        /// </summary>
        [DllImport(QsdkLibrary.Name)]
        public static extern uint QSDKInitialize_NOSTL(string draraNor, string vmName, string tokenFileLocation, string tokenString, bool useTokenFile, bool useTokenString, bool useSessionFile);
        [DllImport(QsdkLibrary.Name)]
        public static extern uint QSDKDeInitialize();
        [DllImport(QsdkLibrary.Name)]
        public static extern uint QSDKLoginApi_NOSTL(string user, string password, string principalName, string domainName, string tokenFile, string tokenString, int providerId, int flags, bool forceLogin, bool isTokenFile, bool giveToken);
        [DllImport(QsdkLibrary.Name)]
        public static extern uint QSDKLogout_NOSTL(bool logoutALL, string tokenFile, string tokenString, bool isTokenFile, bool isTokenString);
        [DllImport(QsdkLibrary.Name)]
        public static extern uint QSDKJobControl(ref QJobControlParameters_Marshaled jobControlParams);
        /// <summary>
        /// No size is passed here, so the native side writes into the builder's buffer, whose
        /// length is the Capacity the caller gives the StringBuilder before the call.
        /// </summary>
        [DllImport(QsdkLibrary.Name)]
        public static extern uint QSDKQExecute_NOSTL(string xmlInput, StringBuilder xmlOutput);
        [DllImport(QsdkLibrary.Name)]
        public static extern uint QSDKProcessXML(string vmName, string xmlInput, StringBuilder xmlOutput);
        /// <summary>
        /// The count comes back through the ref int.
        /// </summary>
        [DllImport(QsdkLibrary.Name)]
        public static extern uint QSDKGetStoragePoliciesCount_NOSTL(string vmName, ref int count);
        /// <summary>
        /// [In, Out] copies the strings the native side places in the array back into the managed
        /// array after the call.
        /// </summary>
        [DllImport(QsdkLibrary.Name)]
        public static extern uint QSDKGetStoragePolicies_NOSTL(string vmName, [In, Out] string[] storagePolicyList);
        [DllImport(QsdkLibrary.Name)]
        public static extern uint QSDKGetClientGroupsCount_NOSTL(string vmName, ref int count);
        [DllImport(QsdkLibrary.Name)]
        public static extern uint QSDKGetClientGroups_NOSTL(string vmName, [In, Out] string[] clientGroupList);
        /// <summary>
        /// The options go by value and the items as an array whose length is given separately in
        /// itemCount; the result comes back through the out struct.
        /// </summary>
        [DllImport(QsdkLibrary.Name)]
        public static extern uint QSDKSearchRestore(QRestoreBasicOptions_Marshaled restoreBasicOptions, QRestoreSearchItem_Marshaled[] items, int itemCount, out QRestoreInfo restoreInfo);
        /// <summary>
        /// The clients come back as a native buffer pointer and an element count, which the caller
        /// reads through the IntPtr.
        /// </summary>
        [DllImport(QsdkLibrary.Name)]
        public static extern uint QSDKGetClientsDM2(out IntPtr buffer, out uint count);
        /// <summary>
        /// size is the length of the sessionId buffer; QSDKConstructTokenWrapper_NOSTL below
        /// follows the same pattern for token.
        /// </summary>
        [DllImport(QsdkLibrary.Name)]
        public static extern uint QSDKGetSessionIdFromToken_NOSTL(string token, StringBuilder sessionId, int size);
        [DllImport(QsdkLibrary.Name)]
        public static extern uint QSDKConstructTokenWrapper_NOSTL(string csName, string clientHostName, string userName, string sessionGUID, StringBuilder token, int size);
        [DllImport(QsdkLibrary.Name)]
        public static extern uint AuthenticateDominoUser(string userName, int userNameLength, string password, int passwordLength, string hostName, string domainName, int port, StringBuilder nsfPath, StringBuilder canonicalName, string instanceName);
        [DllImport(QsdkLibrary.Name)]
        public static extern uint LookupNotesUserInfo(string userName, string domainName, StringBuilder canonicalName);
        /// <summary>
        /// Unlike the calls above, this one and the two after it return int and take the buffer
        /// size by reference, so the native side can write back to it.
        /// </summary>
        [DllImport(QsdkLibrary.Name)]
        public static extern int GetStringFromGalaxyRegistryAnsi(string instanceName, string sectionName, string key, StringBuilder value, ref int size);
        [DllImport(QsdkLibrary.Name)]
        public static extern int cvtlUHiigvcctxTTewwwasvvhErrwm(string input, StringBuilder output, ref int size);
        [DllImport(QsdkLibrary.Name)]
        public static extern int cvtlUIrrgvcctxTTewwwasvvhYXXJ166(string input, StringBuilder output, ref int size);
        /// <summary>
        /// Private, so callers reach it only through GetErrorString.
        /// </summary>
        [DllImport(QsdkLibrary.Name)]
        private static extern uint QSDKGetErrorString_NOSTL(uint errorCode, StringBuilder errorString, int size);

        /// <summary>
        /// The native text for an error code; empty when the code has none.
        /// </summary>
        public static string GetErrorString(uint errorCode)
        {
            // 1024 characters is the most text returned; Capacity is passed as the size so the
            // native side knows that limit.
            StringBuilder errorString = new StringBuilder(1024);
            // A failed lookup gives an empty string rather than whatever the buffer holds.
            if (QSDKGetErrorString_NOSTL(errorCode, errorString, errorString.Capacity) != (uint)QsdkStatus.Success)
                return string.Empty;
            return errorString.ToString();
        }

        /// <summary>
        /// Packs strings into one native block: the array of char pointers (with a closing null
        /// pointer when asked) followed by the ANSI strings they point at.
        /// </summary>
        public class PackLPCSTRS
        {
            /// <summary>
            /// Start of the block, allocated with AllocCoTaskMem, so the matching release is
            /// Marshal.FreeCoTaskMem.
            /// </summary>
            public IntPtr PackedPtr;

            public PackLPCSTRS(string[] strings, bool nullTerminated)
            {
                // One slot per string, plus one for the closing null pointer; for example, three
                // strings with nullTerminated true give 4 slots.
                int pointers = strings.Length + (nullTerminated ? 1 : 0);
                byte[][] bytes = new byte[strings.Length][];
                int size = pointers * IntPtr.Size;
                for (int i = 0; i < strings.Length; i++)
                {
                    // A null string is packed as an empty one, and each string gets its own NUL.
                    // Bytes are counted rather than characters, because a character can take more
                    // than one byte in Encoding.Default; for example, "ab" gives 3 bytes.
                    bytes[i] = Encoding.Default.GetBytes((strings[i] ?? string.Empty) + "\0");
                    size += bytes[i].Length;
                }
                PackedPtr = Marshal.AllocCoTaskMem(size);
                // text is the first byte after the pointer table. For {"ab","c"} null-terminated
                // on 64-bit, the table is 24 bytes, the strings start at offsets 24 and 27, and
                // size is 29.
                long text = (long)PackedPtr + pointers * IntPtr.Size;
                for (int i = 0; i < strings.Length; i++)
                {
                    // Slot i gets the address where string i is copied on the next line.
                    Marshal.WriteIntPtr(PackedPtr, i * IntPtr.Size, (IntPtr)text);
                    Marshal.Copy(bytes[i], 0, (IntPtr)text, bytes[i].Length);
                    text += bytes[i].Length;
                }
                // The extra slot counted at the start takes the closing null pointer.
                if (nullTerminated)
                    Marshal.WriteIntPtr(PackedPtr, strings.Length * IntPtr.Size, IntPtr.Zero);
            }
        }
    }
}
