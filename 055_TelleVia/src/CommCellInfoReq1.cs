/*
 * Lays out 0x60, or 96, bytes for a native C++ type; the long field names the first 8, and 88 stay
 * unnamed.
 */
namespace TelleVia
{
    using Microsoft.VisualC;
    using System.Runtime;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Security;

    [StructLayout(LayoutKind.Sequential, Size=0x60), NativeCppClass, DebugInfoInPDB,
     MiscellaneousBits(0x41)]
    internal struct CommCellInfoReq1
    {
        // Fields
        private long storage;
    }
}
