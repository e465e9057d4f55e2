/*
 * Lays out 0x498, or 1176, bytes for a native C++ type with an unmanaged array; the long names 8,
 * leaving 1168 unnamed.
 */
namespace TelleVia
{
    using Microsoft.VisualC;
    using System.Runtime;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Security;

    [NativeCppClass, UnsafeValueType, DebugInfoInPDB, StructLayout(LayoutKind.Sequential, Size=0x498),
     MiscellaneousBits(0x40)]
    internal struct CVSimpleDBConnObject
    {
        // Fields
        private long storage;
    }
}
