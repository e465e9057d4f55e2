/*
 * Lays out 8 bytes for a native C++ type; the int field names the first 4, and the other 4 stay
 * unnamed.
 */
namespace TelleVia
{
    using Microsoft.VisualC;
    using System.Runtime;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Security;

    [MiscellaneousBits(0x41), StructLayout(LayoutKind.Sequential, Size=8),
     DebugInfoInPDB, NativeCppClass]
    internal struct ClosePipelineArgs_t
    {
        // Fields
        private int storage;
    }
}
