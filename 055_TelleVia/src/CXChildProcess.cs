/*
 * Lays out 0x798, or 1944, bytes for a native C++ type with an unmanaged array; the long names 8,
 * leaving 1936 unnamed.
 */
namespace TelleVia
{
    using Microsoft.VisualC;
    using System.Runtime;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Security;

    [NativeCppClass, DebugInfoInPDB, UnsafeValueType, StructLayout(LayoutKind.Sequential, Size=0x798),
     MiscellaneousBits(0x40)]
    internal struct CXChildProcess
    {
        // Fields
        private long storage;
    }
}
