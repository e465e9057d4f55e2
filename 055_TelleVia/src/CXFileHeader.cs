/*
 * Lays out 0x488, or 1160, bytes for a native C++ type with an unmanaged array; the long names 8,
 * leaving 1152 unnamed.
 */
namespace TelleVia
{
    using Microsoft.VisualC;
    using System.Runtime;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Security;

    [NativeCppClass, DebugInfoInPDB, UnsafeValueType, MiscellaneousBits(0x41), StructLayout(LayoutKind.Sequential, Size=0x488)]
    internal struct CXFileHeader
    {
        // Fields
        private long storage;
    }
}
