/*
 * Lays out 0x88, or 136, bytes for a native C++ type; the long field names the first 8, and 128
 * stay unnamed.
 */
namespace TelleVia
{
    using Microsoft.VisualC;
    using System.Runtime;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Security;

    [NativeCppClass, MiscellaneousBits(0x41), DebugInfoInPDB, StructLayout(LayoutKind.Sequential, Size=0x88)]
    internal struct ClientInfoResp6
    {
        // Fields
        private long storage;
    }
}
