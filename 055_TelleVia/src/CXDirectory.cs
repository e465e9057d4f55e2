/*
 * Lays out 0x3b0, or 944, bytes for a native C++ type with an unmanaged array; the long names 8,
 * leaving 936 unnamed.
 */
namespace TelleVia
{
    using Microsoft.VisualC;
    using System.Runtime;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Security;

    [NativeCppClass, MiscellaneousBits(0x40), DebugInfoInPDB, StructLayout(LayoutKind.Sequential, Size=0x3b0),
     UnsafeValueType]
    internal struct CXDirectory
    {
        // Fields
        private long storage;
    }
}
