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

    [NativeCppClass, MiscellaneousBits(0x40), DebugInfoInPDB, StructLayout(LayoutKind.Sequential, Size=0x48)]
    internal struct ChangeRefTime
    {
        // Fields
        private long storage;
    }
}
