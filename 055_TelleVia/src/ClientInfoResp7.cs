/*
 * Lays out 0xa8, or 168, bytes for a native C++ type; the long field names the first 8, and 160
 * stay unnamed.
 */
namespace TelleVia
{
    using Microsoft.VisualC;
    using System.Runtime;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Security;

    [NativeCppClass, DebugInfoInPDB, StructLayout(LayoutKind.Sequential, Size=0xa8), MiscellaneousBits(0x41)]
    internal struct ClientInfoResp7
    {
        // Fields
        private long storage;
    }
}
