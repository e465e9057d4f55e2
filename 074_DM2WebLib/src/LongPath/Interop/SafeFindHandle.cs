/*
 * Holds a native find handle, treats zero and -1 as invalid, and closes the handle through
 * NativeMethods.FindClose on release.
 */
using Microsoft.Win32.SafeHandles;

namespace LongPath.Interop
{
    internal sealed class SafeFindHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        internal SafeFindHandle() : base( true )
        {
        }

        protected override bool ReleaseHandle()
        {
            return NativeMethods.FindClose( handle );
        }
    }
}
