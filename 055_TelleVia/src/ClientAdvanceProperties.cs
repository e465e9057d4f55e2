/*
 * Lays out 0x318, or 792, bytes for a native C++ type with an unmanaged array; the long names 8,
 * leaving 784 unnamed.
 */
namespace TelleVia
{
    using Microsoft.VisualC;
    using System.Runtime;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Security;

    [NativeCppClass, UnsafeValueType, DebugInfoInPDB, MiscellaneousBits(0x40), StructLayout(LayoutKind.Sequential, Size=0x318)]
    internal struct ClientAdvanceProperties
    {
        // Fields
        private long storage;
    }
}
