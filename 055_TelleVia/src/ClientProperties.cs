/*
 * Lays out 0x90, or 144, bytes for a native C++ type with an unmanaged array; the long names 8,
 * leaving 136 unnamed.
 */
namespace TelleVia
{
    using Microsoft.VisualC;
    using System.Runtime;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Security;

    [NativeCppClass, DebugInfoInPDB, MiscellaneousBits(0x40), UnsafeValueType, StructLayout(LayoutKind.Sequential, Size=0x90)]
    internal struct ClientProperties
    {
        // Fields
        private long storage;
    }
}
