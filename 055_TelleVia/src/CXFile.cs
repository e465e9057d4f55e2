/*
 * Lays out 0x1b8, or 440, bytes for a native C++ type with an unmanaged array; the long names 8,
 * leaving 432 unnamed.
 */
namespace TelleVia
{
    using Microsoft.VisualC;
    using System.Runtime;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Security;

    [NativeCppClass, MiscellaneousBits(0x40), DebugInfoInPDB, StructLayout(LayoutKind.Sequential, Size=0x1b8),
     UnsafeValueType]
    internal struct CXFile
    {
        // Fields
        private long storage;
    }
}
