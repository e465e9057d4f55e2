/*
 * Lays out 0xc48, or 3144, bytes for a native C++ type with an unmanaged array; the long names 8,
 * leaving 3136 unnamed.
 */
namespace TelleVia
{
    using Microsoft.VisualC;
    using System.Runtime;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Security;

    [NativeCppClass, UnsafeValueType, DebugInfoInPDB, StructLayout(LayoutKind.Sequential, Size=0xc48),
     MiscellaneousBits(0x41)]
    internal struct CheckPairConflictResp
    {
        // Fields
        private long storage;
    }
}
