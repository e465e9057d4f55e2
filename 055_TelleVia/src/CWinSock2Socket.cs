/*
 * Lays out 0x10038, or 65592, bytes for a native C++ type with an unmanaged array; the long names
 * 8, leaving 65584.
 */
namespace TelleVia
{
    using Microsoft.VisualC;
    using System.Runtime;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Security;

    [NativeCppClass, DebugInfoInPDB, MiscellaneousBits(0x40), UnsafeValueType,
     StructLayout(LayoutKind.Sequential, Size=0x10038)]
    internal struct CWinSock2Socket
    {
        // Fields
        private long storage;
    }
}
