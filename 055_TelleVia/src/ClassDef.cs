/*
 * Lays out 0x68, or 104, bytes for a native C++ type; the long field names the first 8, and 96
 * stay unnamed.
 */
namespace TelleVia
{
    using Microsoft.VisualC;
    using System.Runtime;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Security;

    [NativeCppClass, DebugInfoInPDB, StructLayout(LayoutKind.Sequential, Size=0x68),
     MiscellaneousBits(0x40)]
    internal struct ClassDef
    {
        // Fields
        private long storage;
    }
}
