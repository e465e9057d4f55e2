/*
 * Lays out 0x58, or 88, bytes for a native C++ type with an unmanaged array; the long names 8,
 * leaving 80 unnamed.
 */
namespace TelleVia
{
    using Microsoft.VisualC;
    using System.Runtime;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Security;

    [NativeCppClass, DebugInfoInPDB, UnsafeValueType, MiscellaneousBits(0x40), StructLayout(LayoutKind.Sequential, Size=0x58)]
    internal struct ClientGroupWebSearchServer
    {
        // Fields
        private long storage;
    }
}
