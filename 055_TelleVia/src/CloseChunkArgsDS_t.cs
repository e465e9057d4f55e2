/*
 * Lays out 80 bytes for a native C++ type with sequential layout; the long field names the first
 * 8, and 72 stay unnamed.
 */
namespace TelleVia
{
    using Microsoft.VisualC;
    using System.Runtime;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Security;

    [NativeCppClass, DebugInfoInPDB, MiscellaneousBits(0x41), StructLayout(LayoutKind.Sequential, Size=80)]
    internal struct CloseChunkArgsDS_t
    {
        // Fields
        private long storage;
    }
}
