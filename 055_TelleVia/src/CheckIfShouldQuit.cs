/*
 * Lays out 0x10, or 16, bytes for a native C++ type; the long field names the first 8, and 8 stay
 * unnamed.
 */
namespace TelleVia
{
    using Microsoft.VisualC;
    using System.Runtime;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Security;

    [NativeCppClass, StructLayout(LayoutKind.Sequential, Size=0x10),
     MiscellaneousBits(0x40), DebugInfoInPDB]
    internal struct CheckIfShouldQuit
    {
        // Fields
        private long storage;
    }
}
