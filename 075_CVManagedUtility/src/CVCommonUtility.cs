using System;
using System.Runtime.InteropServices;

namespace CVManagedUtility
{
    /// <summary>
    /// Common utility
    /// </summary>
    public class CVCommonUtility
    {
        /// <summary>
        /// Logon user
        /// </summary>
        [DllImport("advapi32.dll", SetLastError = true)]
        public static extern bool LogonUser(
            string lpszUsername,
            string lpszDomain,
            string lpszPassword,
            int dwLogonType,
            int dwLogonProvider,
            ref IntPtr phToken);
        
        /// <summary>
        /// Get error message by error code
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        private static extern unsafe int FormatMessage(int dwFlags, ref IntPtr lpSource, int dwMessageId, int dwLanguageId, ref String lpBuffer, int nSize, IntPtr* Arguments);

        /// <summary>
        /// Close handle
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        public static extern bool CloseHandle(IntPtr handle);

        /// <summary>
        /// Duplicate token
        /// </summary>
        [DllImport("advapi32.dll", CharSet=CharSet.Auto, SetLastError=true)]
        public static extern bool DuplicateToken(
            IntPtr ExistingTokenHandle, 
            int SECURITY_IMPERSONATION_LEVEL, 
            ref IntPtr DuplicateTokenHandle);
        
        /// <summary>
        /// Get error message from error code.
        /// </summary>
        /// <param name="errorCode">The error code.</param>
        /// <returns>The error message assoicated with the error code.</returns>
        public static unsafe string GetErrorMessage(int errorCode)
        {
            // Together these flags make the system look the code up in its own message table,
            // allocate the output buffer itself and leave any insert placeholders unexpanded.
            const int FORMAT_MESSAGE_ALLOCATE_BUFFER = 0x00000100;
            const int FORMAT_MESSAGE_IGNORE_INSERTS = 0x00000200;
            const int FORMAT_MESSAGE_FROM_SYSTEM = 0x00001000;
            // Because the allocate-buffer flag is set, this value is passed as the minimum size to
            // allocate, not as a buffer limit.
            const int message_bufferlen = 255;

            string err= "";
            int dwFlags = FORMAT_MESSAGE_ALLOCATE_BUFFER | FORMAT_MESSAGE_FROM_SYSTEM | FORMAT_MESSAGE_IGNORE_INSERTS;
            IntPtr pSource = IntPtr.Zero;
            IntPtr pArguments = IntPtr.Zero;

            // Language id 0 lets the system choose the language through its default lookup order,
            // and the return value is the number of characters stored.
            int Success = FormatMessage(dwFlags, ref pSource, errorCode, 0, ref err, message_bufferlen, &pArguments);

            // Zero means no message could be produced for this code, so the caller gets an
            // exception naming the code instead of an empty string.
            if (0 == Success)
            {
                throw new System.Exception("Failed to format message for error code " + errorCode + ". ");
            }
            return err;
        }
        
        /// <summary>
        /// parse the user name
        /// </summary>
        public static void ParseUserName(string sDomainUserName, out String sDomainName, out String sUserName)
        { 
            string backSlash = @"\";
            // Only the first backslash splits the name, so "A\B\C" gives domain "A" and user
            // "B\C".
            int index = sDomainUserName.IndexOf(backSlash);
            if (index == -1)
            {
                // With no backslash, "." is used as the domain, which refers to the local
                // machine's accounts.
                sDomainName = ".";
                sUserName = sDomainUserName;
                return;
            }
            sUserName = sDomainUserName.Substring(index + 1);
            sDomainName = sDomainUserName.Substring(0, index);
            return;
        }
        
        /// <summary>
        /// get the right name of database
        /// when there is a ' inside the dbname
        /// </summary>
        public static string GetEscapedDbName(string dbName)
        {
            string name = dbName;
            int start = 0;
            string sp = "'";
            // Each quote found gets a second one inserted before it. Start then moves past both,
            // so the inserted quote is not matched again; for example, "O'Brien" becomes
            // "O''Brien".
            while ((start = name.IndexOf(sp, start)) != name.Length)
            {
                // IndexOf returns -1 once no quote remains after start, which ends the loop.
                if (start == -1) break;
                name = name.Insert(start, @"'");
                start += 2;
            }
            return name;
        }
    }
}
