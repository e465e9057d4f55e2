/*
 * Gives file existence, deletion, opening, size and time reads for paths of any length. Each
 * public call first passes the path through Prefixed and then calls a kernel32 function. The
 * attribute reads share one GetFileAttributesEx call through TryGetData; Exists uses it directly,
 * while GetData wraps it and throws. Every failure surfaces as an IOException that carries the
 * HRESULT of the last Win32 error.
 */
using System;
using System.IO;
using LongPath.Interop;
using Microsoft.Win32.SafeHandles;

namespace LongPath
{
    /// <summary>
    /// File calls for paths of 260 characters or more: the path goes to the Win32 wide-character
    /// functions with the "\\?\" prefix, which lifts the length limit.
    /// </summary>
    public static class LongPathFile
    {
        /// <summary>
        /// "C:\data\a.txt" becomes "\\?\C:\data\a.txt". The share path "\\srv\sh\a.txt" becomes
        /// "\\?\UNC\srv\sh\a.txt", with its two leading backslashes replaced. A path that already
        /// starts with \\?\ passes unchanged, so prefixing twice does no harm.
        /// </summary>
        private static string Prefixed(string path)
        {
            if (path.StartsWith(@"\\?\")) return path;
            return path.StartsWith(@"\\") ? @"\\?\UNC\" + path.Substring(2) : @"\\?\" + path;
        }

        private static bool TryGetData(string path, out NativeMethods.WIN32_FILE_ATTRIBUTE_DATA data)
        {
            return NativeMethods.GetFileAttributesEx(Prefixed(path), 0, out data);
        }

        private static NativeMethods.WIN32_FILE_ATTRIBUTE_DATA GetData(string path)
        {
            NativeMethods.WIN32_FILE_ATTRIBUTE_DATA data;
            // The error code is read at once after the failed call, before another P/Invoke can
            // overwrite the saved value.
            if (!TryGetData(path, out data))
                throw new IOException("Cannot read the attributes of " + path, System.Runtime.InteropServices.Marshal.GetHRForLastWin32Error());
            return data;
        }

        public static bool Exists(string path)
        {
            NativeMethods.WIN32_FILE_ATTRIBUTE_DATA data;
            // Returns false on any failure (a missing file, a bad path, no access) and for
            // directories, so true means a file is there.
            return TryGetData(path, out data) && (data.fileAttributes & FileAttributes.Directory) == 0;
        }

        public static void Delete(string path)
        {
            if (!NativeMethods.DeleteFile(Prefixed(path)))
                throw new IOException("Cannot delete " + path, System.Runtime.InteropServices.Marshal.GetHRForLastWin32Error());
        }

        public static FileStream Open(string path, FileMode mode, FileAccess access)
        {
            return Open(path, mode, access, FileShare.None);
        }

        public static FileStream Open(string path, FileMode mode, FileAccess access, FileShare share)
        {
            // FileAccess.Read maps to GENERIC_READ and Write to GENERIC_WRITE; ReadWrite carries
            // both bits and so gets both rights.
            uint rights = ((access & FileAccess.Read) != 0 ? NativeMethods.GENERIC_READ : 0) | ((access & FileAccess.Write) != 0 ? NativeMethods.GENERIC_WRITE : 0);
            // FileMode values 1 to 5 equal the CreateFile dispositions, from CreateNew as
            // CREATE_NEW to Truncate as TRUNCATE_EXISTING, so they pass as plain numbers. Append
            // (6) has no disposition, so it becomes OpenOrCreate and is completed by the seek
            // below.
            FileMode create = mode == FileMode.Append ? FileMode.OpenOrCreate : mode;
            // FileShare's Read, Write and Delete bits equal FILE_SHARE_READ, FILE_SHARE_WRITE and
            // FILE_SHARE_DELETE, so the cast passes them through directly.
            SafeFileHandle handle = NativeMethods.CreateFile(Prefixed(path), rights, (uint)share, IntPtr.Zero, (uint)create, 0, IntPtr.Zero);
            if (handle.IsInvalid)
                throw new IOException("Cannot open " + path, System.Runtime.InteropServices.Marshal.GetHRForLastWin32Error());
            // The FileStream takes over the handle and closes it when the stream is disposed.
            FileStream stream = new FileStream(handle, access);
            // Moving to the end here gives Append its write-at-end starting position.
            if (mode == FileMode.Append) stream.Seek(0, SeekOrigin.End);
            return stream;
        }

        public static long GetFileLength(string path)
        {
            NativeMethods.WIN32_FILE_ATTRIBUTE_DATA data = GetData(path);
            // fileSizeLow is widened without a sign, so a high part of 1 and a low part of 5 give
            // 4294967301, that is 2^32 + 5.
            return ((long)data.fileSizeHigh << 32) | data.fileSizeLow;
        }

        public static DateTime GetLastWriteTimeUtc(string path)
        {
            // A FILETIME counts 100-nanosecond ticks since 1601 UTC; FromFileTimeUtc turns that
            // count into a UTC DateTime.
            return DateTime.FromFileTimeUtc(GetData(path).lastWriteTime);
        }

        public static DateTime GetLastAccessTimeUtc(string path)
        {
            return DateTime.FromFileTimeUtc(GetData(path).lastAccessTime);
        }

        public static DateTime GetCreationTimeUtc(string path)
        {
            return DateTime.FromFileTimeUtc(GetData(path).creationTime);
        }
    }
}
