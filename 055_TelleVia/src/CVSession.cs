/*
 * Lays out 0x1318, or 4888, bytes for a native C++ type with an unmanaged array; the long names 8,
 * leaving 4880 unnamed.
 */
namespace TelleVia
{
    using Microsoft.VisualC;
    using System.Runtime;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Security;

    [NativeCppClass, DebugInfoInPDB, StructLayout(LayoutKind.Sequential, Size=0x1318),
     MiscellaneousBits(0x40), UnsafeValueType]
    internal struct CVSession
    {
        // Fields
        private long storage;
    }
}
