/*
 * Lays out 120 bytes for a native C++ type with sequential layout; the long field names the first
 * 8, and 112 stay unnamed.
 */
namespace TelleVia
{
    using Microsoft.VisualC;
    using System.Runtime;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Security;

    [StructLayout(LayoutKind.Sequential, Size=120), NativeCppClass, DebugInfoInPDB,
     MiscellaneousBits(0x41)]
    internal struct ClientInfoReq4
    {
        // Fields
        private long storage;
    }
}
