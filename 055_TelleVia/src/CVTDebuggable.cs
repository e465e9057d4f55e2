/*
 * Lays out 0xd0, or 208, bytes for a native C++ type with an unmanaged array; the long names 8,
 * leaving 200 unnamed.
 */
namespace TelleVia
{
    using Microsoft.VisualC;
    using System.Runtime;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Security;

    [NativeCppClass, DebugInfoInPDB, UnsafeValueType, MiscellaneousBits(0x40),
     StructLayout(LayoutKind.Sequential, Size=0xd0)]
    internal struct CVTDebuggable
    {
        // Fields
        private long storage;
    }
}
