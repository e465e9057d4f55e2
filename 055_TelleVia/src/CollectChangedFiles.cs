/*
 * Lays out 0x90, or 144, bytes for a native C++ type; the long field names the first 8, and 136
 * stay unnamed.
 */
namespace TelleVia
{
    using Microsoft.VisualC;
    using System.Runtime;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Security;

    [NativeCppClass, MiscellaneousBits(0x40), StructLayout(LayoutKind.Sequential, Size=0x90),
     DebugInfoInPDB]
    internal struct CollectChangedFiles
    {
        // Fields
        private long storage;
    }
}
