/*
 * Lays out 0x3c0, or 960, bytes for a native C++ type with an unmanaged array; the long names 8,
 * leaving 952 unnamed.
 */
namespace TelleVia
{
    using Microsoft.VisualC;
    using System.Runtime;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Security;

    [NativeCppClass, DebugInfoInPDB, UnsafeValueType, StructLayout(LayoutKind.Sequential, Size=0x3c0),
     MiscellaneousBits(0x40)]
    internal struct CXmlMsgRouter
    {
        // Fields
        private long storage;
    }
}
