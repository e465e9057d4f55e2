/*
 * Lays out 80 bytes for a native C++ type holding an unmanaged array that may overflow; the long
 * names 8, leaving 72.
 */
namespace TelleVia
{
    using Microsoft.VisualC;
    using System.Runtime;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Security;

    [NativeCppClass, DebugInfoInPDB, UnsafeValueType, StructLayout(LayoutKind.Sequential, Size=80),
     MiscellaneousBits(0x40)]
    internal struct ClientFromInstanceId
    {
        // Fields
        private long storage;
    }
}
