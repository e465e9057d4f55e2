/*
 * Lays out 0x80, or 128, bytes for a native C++ type with an unmanaged array; the long names 8,
 * leaving 120 unnamed.
 */
namespace TelleVia
{
    using Microsoft.VisualC;
    using System.Runtime;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Security;

    [NativeCppClass, UnsafeValueType, StructLayout(LayoutKind.Sequential, Size=0x80), MiscellaneousBits(0x40),
     DebugInfoInPDB]
    internal struct ClientApplicationList
    {
        // Fields
        private long storage;
    }
}
