/*
 * Declares the kernel32 entry points and the attribute block that LongPathFile hands its prefixed
 * paths to. CharSet.Unicode binds the wide-character functions, which are the ones that accept the
 * \\?\ prefix. SetLastError keeps the failure code, so callers can read it with
 * Marshal.GetHRForLastWin32Error.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace LongPath.Interop
{
    /// <summary>The kernel32 functions LongPathFile calls.</summary>
    internal static class NativeMethods
    {
        /// <summary>
        /// LongPathFile.Open ORs these access bits together; FileAccess.ReadWrite sets both and
        /// gives 0xC0000000.
        /// </summary>
        internal const uint GENERIC_READ = 0x80000000;
        internal const uint GENERIC_WRITE = 0x40000000;

        /// <summary>
        /// Pack = 4 places each FILETIME long right after the 4-byte attributes, as the native
        /// block does (36 bytes in all). Default 8-byte alignment would insert 4 bytes of padding
        /// and shift every later field.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        internal struct WIN32_FILE_ATTRIBUTE_DATA
        {
            public FileAttributes fileAttributes;
            public long creationTime;
            public long lastAccessTime;
            public long lastWriteTime;
            public uint fileSizeHigh;
            public uint fileSizeLow;
        }

        /// <summary>
        /// fInfoLevelId 0 is GetFileExInfoStandard, the level whose result has this struct's shape.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern bool GetFileAttributesEx(string lpFileName, int fInfoLevelId, out WIN32_FILE_ATTRIBUTE_DATA lpFileInformation);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern bool DeleteFile(string lpFileName);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern SafeFileHandle CreateFile(string lpFileName, uint dwDesiredAccess, uint dwShareMode, IntPtr lpSecurityAttributes, uint dwCreationDisposition, uint dwFlagsAndAttributes, IntPtr hTemplateFile);

        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern bool FindClose(IntPtr hFindFile);
    }
}
