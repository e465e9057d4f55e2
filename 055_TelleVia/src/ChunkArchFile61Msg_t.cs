/*
 * Lays out 0x48, or 72, bytes for a native C++ type; the long field names the first 8, and 64 stay
 * unnamed.
 */
namespace TelleVia
{
    using Microsoft.VisualC;
    using System.Runtime;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Security;

    [NativeCppClass, DebugInfoInPDB, StructLayout(LayoutKind.Sequential, Size=0x48),
     MiscellaneousBits(0x41)]
    internal struct ChunkArchFile61Msg_t
    {
        // Fields
        private long storage;
    }
}
