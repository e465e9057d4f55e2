/*
 * Lays out 0x70, or 112, bytes for a native C++ type; the long field names the first 8, and 104
 * stay unnamed.
 */
namespace TelleVia
{
    using Microsoft.VisualC;
    using System.Runtime;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Security;

    [NativeCppClass, MiscellaneousBits(0x41), DebugInfoInPDB, StructLayout(LayoutKind.Sequential, Size=0x70)]
    internal struct ChunkArchFile70Msg_t
    {
        // Fields
        private long storage;
    }
}
