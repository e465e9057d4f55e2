/*
 * Lays out 0x48c, or 1164, bytes for a native C++ type with an unmanaged array; the int names 4,
 * leaving 1160 unnamed.
 */
namespace TelleVia
{
    using Microsoft.VisualC;
    using System.Runtime;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Security;

    [NativeCppClass, DebugInfoInPDB, StructLayout(LayoutKind.Sequential, Size=0x48c),
     MiscellaneousBits(0x41), UnsafeValueType]
    internal struct CV_SESSION_DEBUG_INFO
    {
        // Fields
        private int storage;
    }
}
