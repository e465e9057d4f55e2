/*
 * Lays out 0x68, or 104, bytes for a native C++ type with a possibly overflowing unmanaged array;
 * the long names 8 of them.
 */
namespace TelleVia
{
    using Microsoft.VisualC;
    using System.Runtime;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Security;

    [NativeCppClass, UnsafeValueType, StructLayout(LayoutKind.Sequential, Size=0x68),
     DebugInfoInPDB, MiscellaneousBits(0x40)]
    internal struct CVSQLGUID
    {
        // Fields
        private long storage;
    }
}
