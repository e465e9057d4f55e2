/*
 * Lays out 760 bytes for a native C++ type holding an unmanaged array that may overflow; the long
 * names 8, leaving 752.
 */
namespace TelleVia
{
    using Microsoft.VisualC;
    using System.Runtime;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Security;

    [NativeCppClass, DebugInfoInPDB, MiscellaneousBits(0x41), UnsafeValueType,
     StructLayout(LayoutKind.Sequential, Size=760)]
    internal struct CVSimpleDBCredentials
    {
        // Fields
        private long storage;
    }
}
