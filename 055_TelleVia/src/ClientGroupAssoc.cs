/*
 * Lays out 0x40, or 64, bytes for a native C++ type with an unmanaged array; the long names 8,
 * leaving 56 unnamed.
 */
namespace TelleVia
{
    using Microsoft.VisualC;
    using System.Runtime;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Security;

    [NativeCppClass, UnsafeValueType, DebugInfoInPDB, MiscellaneousBits(0x40), StructLayout(LayoutKind.Sequential, Size=0x40)]
    internal struct ClientGroupAssoc
    {
        // Fields
        private long storage;
    }
}
