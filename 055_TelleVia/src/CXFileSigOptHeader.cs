/*
 * Lays out 0x94, or 148, bytes for a native C++ type with an unmanaged array; the int names 4,
 * leaving 144 unnamed.
 */
namespace TelleVia
{
    using Microsoft.VisualC;
    using System.Runtime;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Security;

    [NativeCppClass, DebugInfoInPDB, UnsafeValueType, MiscellaneousBits(0x41),
     StructLayout(LayoutKind.Sequential, Size=0x94)]
    internal struct CXFileSigOptHeader
    {
        // Fields
        private int storage;
    }
}
