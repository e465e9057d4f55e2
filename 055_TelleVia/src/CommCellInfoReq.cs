/*
 * Lays out 0x58, or 88, bytes for a native C++ type; the long field names the first 8, and 80 stay
 * unnamed.
 */
namespace TelleVia
{
    using Microsoft.VisualC;
    using System.Runtime;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Security;

    [NativeCppClass, MiscellaneousBits(0x41), StructLayout(LayoutKind.Sequential, Size=0x58),
     DebugInfoInPDB]
    internal struct CommCellInfoReq
    {
        // Fields
        private long storage;
    }
}
