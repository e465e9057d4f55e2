/*
 * Lays out 40 bytes for a native C++ type with sequential layout; the long field names the first
 * 8, and 32 stay unnamed.
 */
namespace TelleVia
{
    using Microsoft.VisualC;
    using System.Runtime;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Security;

    [StructLayout(LayoutKind.Sequential, Size=40), MiscellaneousBits(0x41),
     DebugInfoInPDB, NativeCppClass]
    internal struct ClientAdvancePropertiesResp
    {
        // Fields
        private long storage;
    }
}
