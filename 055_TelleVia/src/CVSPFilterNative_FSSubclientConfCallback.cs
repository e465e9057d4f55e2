/*
 * Lays out 280 bytes for a native C++ type holding an unmanaged array that may overflow; the long
 * names 8, leaving 272 unnamed.
 */
namespace TelleVia
{
    using Microsoft.VisualC;
    using System.Runtime;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Security;

    [NativeCppClass, StructLayout(LayoutKind.Sequential, Size=280), DebugInfoInPDB,
     MiscellaneousBits(0x40), UnsafeValueType]
    internal struct CVSPFilterNative_FSSubclientConfCallback
    {
        // Fields
        private long storage;
    }
}
