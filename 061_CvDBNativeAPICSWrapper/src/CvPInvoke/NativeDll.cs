using System;
using System.Runtime.InteropServices;

namespace CvPInvoke
{
    /// <summary>
    /// A native library loaded from a path at run time, whose exports are bound to delegates.
    /// </summary>
    public class NativeDll : IDisposable
    {
        private const uint LOAD_WITH_ALTERED_SEARCH_PATH = 0x00000008;
        private IntPtr hModule = IntPtr.Zero;

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern IntPtr LoadLibraryEx(string lpFileName, IntPtr hFile, uint dwFlags);

        [DllImport("kernel32.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern IntPtr GetProcAddress(IntPtr hModule, string procName);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool FreeLibrary(IntPtr hModule);

        /// <summary>
        /// alteredSearchPath lets the library's own folder resolve its dependencies.
        /// </summary>
        public NativeDll(string dllPath, bool alteredSearchPath)
        {
            hModule = LoadLibraryEx(dllPath, IntPtr.Zero, alteredSearchPath ? LOAD_WITH_ALTERED_SEARCH_PATH : 0);
        }

        public bool IsDllLoaded
        {
            get { return hModule != IntPtr.Zero; }
        }

        /// <summary>
        /// Leaves the delegate unchanged when the export is missing.
        /// </summary>
        public bool GetDelegate<T>(string functionName, ref T function) where T : class
        {
            IntPtr address = GetProcAddress(hModule, functionName);
            if (address == IntPtr.Zero)
            {
                return false;
            }
            function = Marshal.GetDelegateForFunctionPointer(address, typeof(T)) as T;
            return true;
        }

        public void Dispose()
        {
            if (hModule != IntPtr.Zero)
            {
                FreeLibrary(hModule);
                hModule = IntPtr.Zero;
            }
        }
    }
}
