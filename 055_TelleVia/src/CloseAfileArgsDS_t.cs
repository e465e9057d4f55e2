/*
 * Lays out 0x30, or 48, bytes for a native C++ type; the long field names the first 8, and 40 stay
 * unnamed.
 */
namespace TelleVia
{
    using Microsoft.VisualC;
    using System.Runtime;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Security;

    [NativeCppClass, StructLayout(LayoutKind.Sequential, Size=0x30), MiscellaneousBits(0x41),
     DebugInfoInPDB]
    internal struct CloseAfileArgsDS_t
    {
        // Fields
        private long storage;
    }
}
