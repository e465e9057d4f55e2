/*
 * Converts a binary security identifier into its string form by calling ConvertSidToStringSid in
 * advapi32.dll. The native string is read into a managed one and the native buffer is freed with
 * LocalFree. Failures become an ApplicationException carrying the system error message.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;    

namespace DM2WebLib.UnManagedWrappers
{
    public class UMDataConversionWrapper
    {

        [DllImport(@"advapi32.dll",
           SetLastError = true, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        internal static extern bool ConvertSidToStringSid(
                    [System.Runtime.InteropServices.In]
                    [MarshalAs(UnmanagedType.LPArray)]
            byte[] sid,	// SID structure
                    [System.Runtime.InteropServices.In]
                    [System.Runtime.InteropServices.Out]
                    [MarshalAs(UnmanagedType.LPTStr)]
            ref string pStringSid // buffer for string form
                    );

      
        /// <summary>
        /// Second binding to the same native entry point, declared with out IntPtr so the caller
        /// receives the system-allocated buffer and can free it itself.
        /// </summary>
        [DllImport(@"advapi32.dll", EntryPoint = "ConvertSidToStringSid",
           SetLastError = true, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        private static extern bool ConvertSidToStringSidPtr(byte[] sid, out IntPtr pStringSid);

        [DllImport("kernel32.dll")]
        private static extern IntPtr LocalFree(IntPtr hMem);

        /// <summary>
        /// Returns true only when the native conversion succeeds; otherwise it throws with the system
        /// message, so a false result is never returned.
        /// </summary>
        public bool ManagedConvertSIDToStringSID(byte[] sid, ref string stringSid)
        {

            StringBuilder szSID = new StringBuilder();
            IntPtr ptrSID = IntPtr.Zero;

           
            GCHandle gch = GCHandle.Alloc(sid);
             ptrSID   =  (IntPtr)gch;

            // Call the function	 
            IntPtr pStringSid;
            bool succeeded = ConvertSidToStringSidPtr(sid, out pStringSid);
            if (succeeded)
            {
                stringSid = Marshal.PtrToStringAuto(pStringSid);
                // The native string is copied into stringSid first; the buffer must then be
                // released with LocalFree or it leaks.
                LocalFree(pStringSid);
            }
            gch.Free();
            // Process results	 
            int win32Error = Marshal.GetLastWin32Error();
            if (succeeded)
            {
                return true;
            }
            else
            {
                throw new ApplicationException(String.Format("Error marshaling data; Win32 Error ({0})", new System.ComponentModel.Win32Exception(win32Error).Message));
            }
        }


    }

}
